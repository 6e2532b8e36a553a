/*
 * A scene-wide lookup from musicTypes to AudioSources. Start publishes it in the static
 * currentMusicByType and OnDestroy clears it, so callers should check for null.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MusicByType : MonoBehaviour {
    public static MusicByType currentMusicByType;

	public enum musicTypes{buttonIn,buttonPlay,notification,warning, one,two,three, go,bonus,victory,fail}
    [Serializable]
    public class MusicElement
    {
        public musicTypes type;
        public AudioSource audio;
    }
    public List<MusicElement> musicElements;

    void Start()
    {
        // It is set in Start, so code running in other Awake methods sees null.
        currentMusicByType = this;
    }
    void OnDestroy()
    {
        currentMusicByType = null;
    }

    public void Play(musicTypes _type)
    {
        // Every element with the matching type plays; if none match, nothing plays.
        foreach (MusicElement element in musicElements)
        {
            if (element.type == _type)
            {
                element.audio.Play();
            }
        }
    }
}
