/*
 * Exposes a single Play method that starts the assigned AudioSource.
 */
using UnityEngine;

public class PlaySoundSimple : MonoBehaviour {
	public AudioSource audio;

    public void Play()
    {
        audio.Play();
    }
}
