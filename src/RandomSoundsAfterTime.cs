/*
 * Plays voice clips in response to MainFlowController events. After play starts, it also plays a
 * random path sound every 5 to 13 seconds. Init subscribes the handlers and OnDestroy removes
 * them; the PlaySounds loop starts in Start and reschedules itself. Every clip goes through
 * PlayAudio, which does nothing while randomPathAudio is already playing, so one reaction never
 * cuts off another. Landing silences the random loop and the hit and critical-damage voices;
 * winning or losing silences only the random loop.
 */
using UnityEngine;
using System.Collections;

public class RandomSoundsAfterTime : MonoBehaviour
{
    MainFlowController mainFlowController;
    /// <summary>
    /// Set by landDrill and never cleared here.
    /// </summary>
    bool noSoundIfland = false;
    public RandomAudio randomPathAudio;

    public bool canMakeSound;

    public System.Collections.Generic.List<AudioClip> landingSound;
    public System.Collections.Generic.List<AudioClip> lowFuel;
    public System.Collections.Generic.List<AudioClip> fire;
    public System.Collections.Generic.List<AudioClip> rocket;
    public System.Collections.Generic.List<AudioClip> repare;
    public System.Collections.Generic.List<AudioClip> HitVoice;
    public System.Collections.Generic.List<AudioClip> criticalDamage;
    public System.Collections.Generic.List<AudioClip> Happy;
    public System.Collections.Generic.List<AudioClip> Win;
    public System.Collections.Generic.List<AudioClip> Lose;

    bool lastLowFuel = false;
    public void Init(MainFlowController _mainFlowController)
    {
        this.mainFlowController = _mainFlowController;
        mainFlowController.startPlayLevel += startPlayRandomSounds;
        mainFlowController.landingNotification += landing;
        mainFlowController.lowFuel += noFuel;
        mainFlowController.getRocket += Rocket;
        mainFlowController.getHealth += getHealth;
        mainFlowController.criticalDamageNotification += getCriticalDamage;
        mainFlowController.getHit += getHit;
        mainFlowController.getNut += happy;
        mainFlowController.getFuel+= happy;
        mainFlowController.win += win;
        mainFlowController.death += lose;
        mainFlowController.landDrill+= landDrill;
    }

    public void landDrill(Transform tr)
    {
        noSoundIfland = true;
    }

    void Start()
    {
        StartCoroutine(PlaySounds());
    }

    void startPlayRandomSounds()
    {
        canMakeSound = true;
    }
    IEnumerator PlaySounds()
    {
        // Random.value lies in 0..1, so each wait is 5 to 13 seconds.
        yield return new WaitForSeconds(Random.value * 8+ 5);
        if (!noSoundIfland && canMakeSound)
            if (!randomPathAudio.audio.isPlaying)
            {
                randomPathAudio.PlayNewRandom();
            }
        StartCoroutine(PlaySounds());
    }

    void OnDestroy()
    {
        mainFlowController.startPlayLevel -= startPlayRandomSounds;
        mainFlowController.landingNotification -= landing;
        mainFlowController.lowFuel -= noFuel;
        mainFlowController.getRocket -= Rocket;
        mainFlowController.getHealth -= getHealth;
        mainFlowController.criticalDamageNotification -= getCriticalDamage;
        mainFlowController.getNut -= happy;
        mainFlowController.getFuel -= happy;
        mainFlowController.win -= win;
        mainFlowController.death -= lose;
        mainFlowController.getHit -= getHit;
        mainFlowController.landDrill -= landDrill;
    }

    void landing(bool b)
    {
        // Plays on both true and false reports. Random.Range with integers excludes the upper
        // bound, so the index stays inside a non-empty list.
        PlayAudio(landingSound[Random.Range(0, landingSound.Count)]);
    }

    void noFuel(bool b)
    {
        // Only the switch into low fuel plays a clip. Repeated true reports every fuel tick stay
        // silent.
        if (b && lastLowFuel!=b)
        {
            PlayAudio(lowFuel[Random.Range(0, lowFuel.Count)]);
        }
        lastLowFuel = b;
    }

    void Rocket(float sign)
    {
        // A negative change means a rocket was fired and a positive one means rockets were picked
        // up. Each case speaks half the time.
        if (sign < 0)
        {
            if (Random.value < 0.5f)
            {
                PlayAudio(fire[Random.Range(0, fire.Count)]);
            }
        }
        else
        {
            if (Random.value < 0.5f)
            {
                PlayAudio(rocket[Random.Range(0, rocket.Count)]);
            }
        }
    }

    void getHealth(float health)
    {
        // Only actual healing, with a positive amount, can trigger a clip.
        if(health>0)
            if (Random.value < 0.5f)
            {
                PlayAudio(repare[Random.Range(0, repare.Count)]);
            }
    }

    void getHit(float t)
    {
        if(!noSoundIfland)
        {
            PlayAudio(HitVoice[Random.Range(0, HitVoice.Count)]);
        }
    }

    void getCriticalDamage(bool b)
    {
        if (!noSoundIfland)
        {
            PlayAudio(criticalDamage[Random.Range(0, criticalDamage.Count)]);
        }
    }

    void happy(float f)
    {
        if (Random.value < 0.5f)
        {
            PlayAudio(Happy[Random.Range(0, Happy.Count)]);
        }
    }
    void win()
    {
        PlayAudio(Win[Random.Range(0, Win.Count)]);
        // Stops the random loop, leaving the outcome clip as the last spoken line.
        canMakeSound = false;
    }

    void lose()
    {
        PlayAudio(Lose[Random.Range(0, Lose.Count)]);
        canMakeSound = false;
    }

    /// <summary>
    /// Skips the clip entirely when something is playing, rather than queueing it.
    /// </summary>
    public void PlayAudio(AudioClip clip)
    {
        if (!randomPathAudio.audio.isPlaying)
        {
            randomPathAudio.Stop();
            randomPathAudio.audio.clip = clip;
            randomPathAudio.audio.Play();
        }
    }
}
