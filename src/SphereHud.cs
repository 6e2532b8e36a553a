/*
 * Rotates healthImage by a value clamped to 0..1, between badHealthAngle and goodHealthAngle.
 * Between StartLamp and StopLamp it also blinks a lamp sprite every 0.2 s, playing the sound on
 * each switch to on.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SphereHud : MonoBehaviour
{
    public float newValue;
    public Image healthImage;
    public float goodHealthAngle;
    public float badHealthAngle;
	public AudioSource audio;
	public Image lamp;
	public Sprite OnLamp;
	public Sprite OffLamp;

    public float Value
    {
        set
        {
            newValue = value;
            RemakeUI();
        }
    }

    void RemakeUI()
    {
        // Example: bad 0 and good 180 give 90 degrees for 0.5, and 180 for 1.4 after clamping.
        healthImage.rectTransform.localRotation = Quaternion.Euler(0, 0, Mathf.Min(Mathf.Max(newValue, 0), 1) * (goodHealthAngle - badHealthAngle) + badHealthAngle);
    }

	private bool working;
	private bool otherState;
	Coroutine cycle;
    public void StartLamp()
	{
		// working keeps a second cycle from starting.
		if (!working) {
			working = true;
			cycle = StartCoroutine (ChangeLampStat ());
		}
	}
	IEnumerator ChangeLampStat()
	{
		yield return new WaitForSeconds (0.2f);
		otherState = !otherState;
		if (otherState) {
			lamp.sprite = OnLamp;
			audio.Play();
		} else {
			lamp.sprite = OffLamp;
		}
		// Each pass starts the next and stores it in cycle, so StopLamp stops the latest one.
		cycle = StartCoroutine (ChangeLampStat ());
	}

	public void StopLamp()
	{
		if (working) {
			working = false;
			lamp.sprite = OffLamp;
			// Resetting otherState makes the next StartLamp turn the lamp on after 0.2 s.
			otherState = false;
			if (cycle != null) {
				StopCoroutine (cycle);
			}
		}
	}
}
