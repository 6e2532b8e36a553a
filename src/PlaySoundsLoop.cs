/*
 * After StartPlay, restarts the audio from the beginning every timeLoop seconds through a
 * coroutine that calls StartPlay again.
 */
using UnityEngine;
using System.Collections;

public class PlaySoundsLoop : MonoBehaviour {
    public AudioSource audio;
    public float timeLoop;

    public void StartPlay()
    {
        // Resetting time restarts the clip even if it is still playing.
        audio.time = 0;
        audio.Play();
        StartCoroutine(WaitAndPlay());
    }

    private IEnumerator WaitAndPlay()
    {
        yield return new WaitForSeconds(timeLoop);
        StartPlay();
    }
}
