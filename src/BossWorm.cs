/*
 * Runs a boss made of several worms, each with its own aim, animator and attack timer. Only the
 * first worm's aim starts active, and the first hit on any aim switches them all on after a short
 * random delay. Every enabled worm loops its attack animation on its own timer. Once any aim drops
 * below 2 lives, a one-time middle attack shakes the player and starts a second attack loop for
 * each living worm. The boss ends when every worm has been destroyed twice over: first it plays
 * its death animation, then its reset aim is destroyed again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BossWorm : Boss
{
    /// <summary>
    /// Per-worm settings and state. dead marks the first destruction and destroyed marks the
    /// second.
    /// </summary>
    [Serializable]
    public class Wormdata
    {
        public AimObject wormsAim;
        public Animator wormsAnimators;
        public Collider collider;
        public float attackTime;
        public bool dead;
        public bool destroyed;
        public int startHealth;
        /// <summary>
        /// Runtime copy of startHealth, filled in Init.
        /// </summary>
        [NonSerialized]
        public int maxHealth;

    }

    public List<Wormdata> worms;
    public FuelAndRockeSpawner fuelAndRocketSpawner;


    bool firstHit;

    /// <summary>
    /// Wires every aim and gives it its starting lives. All aims but index 0 are switched off until
    /// the first hit.
    /// </summary>
    protected override void Init()
    {
        int index = 0;
        foreach (Wormdata w in worms)
        {
            w.wormsAim.ActionDestroy += DestroyAim;
            w.wormsAim.Hit += Hit;
            w.wormsAim.Lives = w.startHealth;
            w.maxHealth = w.startHealth;
            if (index != 0)
            {
                w.wormsAim.OffAim();
            }
            index++;
        }

        if (MainFlowController.currentFlowController != null)
        {
            MainFlowController.currentFlowController.startBoss += StartBoss;
        }
    }

    protected override void StartBoss()
    {
        if (gameObject.activeSelf)
        {
            MainBossSound.Play();

            if (BossMusic != null)
            {
                MainFlowController.currentFlowController.ChangeMusicToFight(BossMusic, true);
            }
            fuelAndRocketSpawner.enabled = true;
        }
    }

    /// <summary>
    /// Called on every hit to any worm. The death check covers an empty list too, which counts as
    /// dead.
    /// </summary>
    protected override void Hit()
    {
        if (checkMonsterDeath())
        {
            Death();
        }

        if (!firstHit)
        {
            wormFirstHit();
        }

        checkMiddleAttack();

        if (UnityEngine.Random.value < 0.5f && !HitSound.isPlaying)
        {
            HitSound.Play();
        }
    }

    void wormFirstHit()
    {
        firstHit = true;
        foreach (Wormdata w in worms)
        {
            w.wormsAim.OnAimAfterSmallRandomTime();
        }
    }

    /// <summary>
    /// Runs at most once, when any aim has fewer than 2 lives left.
    /// </summary>
    protected override void checkMiddleAttack()
    {
        if (!middleAttackMade)
        {
            bool toMid = false;
            foreach (Wormdata w in worms)
                if (w.wormsAim.Lives < 2)
                    toMid = true;
            if (toMid)
            {
                middleAttackMade = true;
                middleAttack();
            }
        }
    }
    /// <summary>
    /// Each call adds another makeAttack chain per living worm, on top of the one started in
    /// AfterEnable.
    /// </summary>
    protected override void middleAttack()
    {
        MainBossSound.Play();
        MainFlowController.currentFlowController.shakePlayer(1, ShakeEffectController.ShakeType.Hit);
        foreach (Wormdata w in worms)
        {
            if (!w.dead)
            {
                w.wormsAnimators.SetTrigger(AttackTrigger);
                StartCoroutine(makeAttack(w));
            }
        }
    }

    protected override bool checkMonsterDeath()
    {
        bool dead = true;
        foreach (Wormdata w in worms)
            if (!w.destroyed)
                dead = false;
        return dead;
    }

    protected override void Death()
    {
        MainFlowController.currentFlowController.startInTunnel();
        if (BossMusic != null)
        {
            MainFlowController.currentFlowController.ChangeMusicToFight(BossMusic, false);
        }
    }

    /// <summary>
    /// Turns a dead worm's aim into a one-life target without its collider and scales the
    /// animator's object. Destroying it again then sets destroyed in DestroyAim.
    /// </summary>
    IEnumerator waitSmallTimeBeforeDestroy(Wormdata worm)
    {
        yield return new WaitForSeconds(2f);
        worm.wormsAim.myState = AimObject.aimStates.notActive;
        worm.wormsAim.simpleDestroy = true;
        worm.collider.enabled = false;

        worm.wormsAim.Lives = 1;
        worm.wormsAim.objectToScale = worm.wormsAnimators.gameObject.transform;
    }

    /// <summary>
    /// Reschedules itself every attackTime seconds until the worm is dead, picking idle or not with
    /// even odds each time.
    /// </summary>
    IEnumerator makeAttack(Wormdata worm)
    {
        yield return new WaitForSeconds(worm.attackTime);
        if (!worm.dead)
        {
            worm.wormsAnimators.SetTrigger(AttackTrigger);
            bool idle = true;
            if (UnityEngine.Random.value > 0.5f)
            {
                idle = false;
            }
            worm.wormsAnimators.SetBool(IdleBoolAnimation, idle);
            StartCoroutine(makeAttack(worm));
        }

    }

    /// <summary>
    /// The first destroy of a worm's aim starts its death. Any later destroy marks it fully
    /// destroyed.
    /// </summary>
    void DestroyAim(AimObject aim)
    {
        foreach (Wormdata w in worms)
        {
            if (aim == w.wormsAim)
            {
                if (w.dead)
                {
                    w.destroyed = true;
                }
                else
                {
                    w.dead = true;
                    w.wormsAnimators.SetTrigger(DeathTrigger);
                    StartCoroutine(waitSmallTimeBeforeDestroy(w));
                }
            }
        }
    }

    protected override void AfterEnable()
    {
        foreach (Wormdata w in worms)
        {
            StartCoroutine(makeAttack(w));
        }
    }

    protected override void AfterDestroy()
    {
        foreach (Wormdata w in worms)
        {
            w.wormsAim.ActionDestroy -= DestroyAim;
        }

        if (MainFlowController.currentFlowController != null)
        {
            MainFlowController.currentFlowController.startBoss -= StartBoss;
        }
    }
}
