// Stand-in for the sequencer's Cutscene: plays for its duration and tells the log; nothing is animated.
using System.Collections;
using UnityEngine;

public class Cutscene : MonoBehaviour
{
	public float duration = 10f;
	public bool isPlaying { get; private set; }

	public void Play()
	{
		Debug.Log("Cutscene " + name + " playing");
		StopAllCoroutines();
		isPlaying = true;
		StartCoroutine(Playing());
	}

	IEnumerator Playing()
	{
		yield return new WaitForSeconds(duration);
		isPlaying = false;
	}
}
