using UnityEngine;

// You should use this if you need a custom preview prefab to be disable when it is not needed onwards as the specific instance does not get disabled properly.
public class PrefabDisabler : MonoBehaviour
{
	const float LifeTime = 0.5f;
	float LifeTimeCountdown;

	// Use this for initialization
	void Start ()
	{
		// Start runs only once, so only the first activation hides immediately.
		gameObject.SetActive (false);
	}
	
	void OnEnable ()
	{
		LifeTimeCountdown = LifeTime;
	}

	// Update is called once per frame
	void Update ()
	{
		if (LifeTimeCountdown > 0.0f) {
			
			// Scaled time: a zero timeScale freezes the countdown.
			LifeTimeCountdown -= Time.deltaTime;

			if (LifeTimeCountdown <= 0.0f) {
				gameObject.SetActive (false);
			}
		}
			
	}
}
