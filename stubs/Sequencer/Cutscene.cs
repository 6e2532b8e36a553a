// Stand-in for the sequencer's Cutscene: plays for its duration and tells the log; nothing is animated.
// The timeline's end event (endMethod sent to endTarget) is the scene's to give.
using System.Collections;
using UnityEngine;

public class Cutscene : MonoBehaviour
{
	public float duration = 10f;
	public bool isPlaying { get; private set; }
	public GameObject endTarget;
	public string endMethod;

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
		if (endTarget != null && !string.IsNullOrEmpty(endMethod)) endTarget.SendMessage(endMethod);
	}
}
