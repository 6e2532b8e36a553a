/*
 * Plays clips chosen at random on one AudioSource. Start assigns a clip and may play it. Play
 * replays the current clip from the start, and PlayNewRandom picks a new one.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomAudio : MonoBehaviour {
    public AudioSource audio;
    public List<AudioClip> clips;

    public bool playAtStart;
    public bool dontPlayBeforeLastFinish;
    void Start()
    {
        // Integer Random.Range excludes the upper bound, so any index from 0 to Count-1 can be
        // picked; an empty list makes the indexer throw.
        audio.clip = clips[Random.Range(0, clips.Count)];
        if (playAtStart)
        {
            audio.Play();
        }
    }


    public void Play()
    {
        audio.time = 0;
        audio.Play();
    }

    public void PlayNewRandom()
    {
        bool canPlay=true;
        if (dontPlayBeforeLastFinish)
        {
            // While the source is playing, no new clip is chosen.
            canPlay = !audio.isPlaying;
            
        }
        if(canPlay)
        {
            audio.clip = clips[Random.Range(0, clips.Count)];
            audio.Play();
        }
    }

    public void Stop()
    {
        audio.Stop();
    }
}
