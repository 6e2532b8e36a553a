using UnityEngine;

public class RandomRotator : MonoBehaviour {
	Vector3 rot;
	public float speed;
	// Use this for initialization
	void Start () {
		// Random axis and rate, up to 50*speed degrees per second, fixed at start.
		rot=Random.insideUnitSphere*50*speed;

	}
	
	// Update is called once per frame
	void Update () {
		transform.Rotate(rot*Time.deltaTime);
	}
}
