/*
 * Runs a boss that repeatedly rises from one of several attack points, spits acid at the drill and
 * sinks back. Everything is driven by one self-restarting coroutine, stored in mainCycleCorutine.
 * Hit interrupts it, swaps in a hide sequence, and that sequence starts the cycle again. The
 * active TimeSetups entry sets every wait and tween length. It starts as simple, becomes
 * superAttack once health falls to two thirds, and then angry after superAttackTime seconds. Each
 * fight event reaches the class through the AimObject events wired in Init, plus the flow
 * controller's startBoss event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BellyBrainBoss : Boss
{

    /// <summary>
    /// Phases of the fight; setSetup picks the TimeSetups entry whose type matches.
    /// </summary>
    public enum timeSetupTypes
    {
        simple,
        angry,
        superAttack
    }

    /// <summary>
    /// Timing for one phase. waitTimeToIn is also the length of the Out tween, and
    /// waitTimeToGetNewPosition is also the length of the Hide tween.
    /// </summary>
    [Serializable]
    public class TimeSetups
    {
        public timeSetupTypes type;
        public float waitTimeToIn;
        public float waitTimeToAttack;
        public float waitTimeToOutAfterAttack;
        public float waitTimeToGetNewPosition;
        public GoEaseType easeTypeOut;
        public GoEaseType easeTypeHide;
    }

    public List<GameObject> attackPoints;
    public AimObject bossAim;
    public Animator MonsterAnimator;
    public Transform mouthPoint;
    public FuelAndRockeSpawner fuelAndRocketSpawner;
    /// <summary>
    /// Seconds the superAttack setup stays active before StopSuperAttack switches to angry.
    /// </summary>
    float superAttackTime = 15;

    /// <summary>
    /// A spawn sits 24 units (30 * 0.8) behind its attack point along monsterUp and 15 further
    /// back. Out and Hide then travel 36 units (30 * 1.2), so the body ends 12 units past the
    /// point.
    /// </summary>
    float smallDistanceToBack = 15;
    float attackBetweenTime = 0.5f;
    float distanseToOut = 30f;

    TimeSetups currentTimeSetup;

    public List<TimeSetups> allSetups;
    public List<Animator> runAnimators;


    /// <summary>
    /// Index of the last chosen point. It starts at 0, so with two or more points the first pick is
    /// never index 0.
    /// </summary>
    int lastRandPoint;
    int lastRandAnimation;

    /// <summary>
    /// Set by the aim's Detect event. It makes the current cycle skip hiding once.
    /// </summary>
    bool wasDetected;
    /// <summary>
    /// Axis the body rises along, taken from the chosen point's right vector. It is kept so Hide
    /// and the death retreat move back along the same line.
    /// </summary>
    Vector3 monsterUp;

    bool noAim;
    /// <summary>
    /// The last matching entry wins. With no match currentTimeSetup keeps its previous value, which
    /// is null on the first call.
    /// </summary>
    void setSetup(timeSetupTypes type)
    {
        foreach (TimeSetups s in allSetups)
        {
            if (s.type == type)
            {
                currentTimeSetup = s;
            }
        }
    }
    /// <summary>
    /// The aim and the boss share the same health count. The aim stays off until mainCycle turns it
    /// on.
    /// </summary>
    protected override void Init()
    {
        bossAim.ActionDestroy += Death;
        bossAim.Hit += Hit;
        bossAim.Detect += AimWasDetected;
        bossAim.Lives = maxHealth;
        currentHealth = maxHealth;

        bossAim.OffAim();

        setSetup(timeSetupTypes.simple);

        // With no simple setup there are no timings to run on, so the boss disables itself and
        // never subscribes to startBoss.
        if (currentTimeSetup == null)
        {
            gameObject.SetActive(false);
        }
        else
        {

            if (MainFlowController.currentFlowController != null)
            {
                MainFlowController.currentFlowController.startBoss += StartBoss;
            }
            // Parks the boss out of view behind the first attack point until the fight starts.
            transform.position = (attackPoints[0].transform.position + distanseToOut * 0.8f * -attackPoints[0].transform.right + smallDistanceToBack * -attackPoints[0].transform.forward);
        }


    }

    /// <summary>
    /// Does nothing for an inactive boss. Otherwise it starts the loop, switches to fight music and
    /// enables the pickup spawner.
    /// </summary>
    protected override void StartBoss()
    {
        if (gameObject.activeSelf)
        {
            MainFlowController.currentFlowController.shakePlayer(1, ShakeEffectController.ShakeType.Hit);
            mainCycleCorutine = StartCoroutine(mainCycle());

            if (BossMusic != null)
            {
                MainFlowController.currentFlowController.ChangeMusicToFight(BossMusic, true);
            }
            fuelAndRocketSpawner.enabled = true;
        }
    }

    /// <summary>
    /// Aborts whatever step the cycle is in and runs HideInumerator instead. That coroutine later
    /// restarts mainCycle, so the loop continues after every hit.
    /// </summary>
    protected override void Hit()
    {
        MonsterAnimator.SetTrigger(HitTrigger);
        StopCoroutine(mainCycleCorutine);
        bossAim.OffAim();
        mainCycleCorutine = StartCoroutine(HideInumerator());
        currentHealth--;
        wasDetected = false;
        HitSound.Play();

        // Integer division. With maxHealth 9 the check is currentHealth == 6, so it fires on
        // exactly the third hit.
        if (currentHealth == 2 * maxHealth / 3)
        {
            setSetup(timeSetupTypes.superAttack);
            MainFlowController.currentFlowController.shakePlayer(1, ShakeEffectController.ShakeType.Hit);
            middleAttack();
        }
    }

    protected override void middleAttack()
    {
        StartCoroutine(StopSuperAttack());
    }

    /// <summary>
    /// Runs alongside the main cycle, so superAttack timings stay in force for 15 seconds and then
    /// become angry.
    /// </summary>
    IEnumerator StopSuperAttack()
    {
        yield return new WaitForSeconds(superAttackTime);
        setSetup(timeSetupTypes.angry);

    }

    /// <summary>
    /// Avoids repeating the previous point by stepping to the next index and wrapping. For example,
    /// with 4 points and last = 3, a roll of 3 becomes 0.
    /// </summary>
    int getRandomPoint()
    {
        int rand = UnityEngine.Random.Range(0, attackPoints.Count);
        if (lastRandPoint == rand)
        {
            rand++;
            if (rand == attackPoints.Count)
            {
                rand = 0;
            }
        }
        lastRandPoint = rand;
        return rand;
    }

    /// <summary>
    /// Same no-repeat rule as getRandomPoint, applied to the run animators.
    /// </summary>
    void runRandomAnimation()
    {
        int rand = UnityEngine.Random.Range(0, runAnimators.Count);
        if (lastRandAnimation == rand)
        {
            rand++;
            if (rand == runAnimators.Count)
            {
                rand = 0;
            }
        }
        lastRandAnimation = rand;
        runAnimators[rand].SetTrigger(RunTrigger);
    }

    void AimWasDetected(AimObject aim)
    {
        wasDetected = true;
    }

    /// <summary>
    /// One full appearance: spawn behind a random point, rise, attack, sink, play a run animation,
    /// then start a new copy of itself.
    /// </summary>
    protected override IEnumerator mainCycle()
    {
        int rand = getRandomPoint();
        monsterUp = attackPoints[rand].transform.right;
        // The back offset here uses the point's up axis.
        transform.position = attackPoints[rand].transform.position + distanseToOut * 0.8f * -monsterUp + smallDistanceToBack * -attackPoints[rand].transform.up;
        transform.rotation = attackPoints[rand].transform.rotation;

        yield return new WaitForSeconds(currentTimeSetup.waitTimeToIn);
        Out(monsterUp);

        yield return new WaitForSeconds(currentTimeSetup.waitTimeToAttack);
        MonsterAnimator.SetTrigger(AttackTrigger);
        if (!noAim)
        {
            bossAim.OnAim();
        }

        // Shots grow as health drops. With maxHealth 9, health 9 gives 9-9=0, 0/3+2 = 2 shots.
        // Health 5 gives 4/3+2 = 3 shots.
        for (int i = 0; i < (maxHealth - currentHealth) / 3 + 2; i++)
        {
            Attack();
            yield return new WaitForSeconds(attackBetweenTime);
        }
        yield return new WaitForSeconds(currentTimeSetup.waitTimeToOutAfterAttack);
        if (!noAim)
        {
            bossAim.OffAim();
        }

        // If the aim was detected during the attack, the boss stays out for an extra second
        // instead of hiding.
        if (wasDetected)
        {
            wasDetected = false;
            yield return new WaitForSeconds(1.0f);
        }
        else
        {
            Hide(monsterUp);
        }

        yield return new WaitForSeconds(currentTimeSetup.waitTimeToGetNewPosition);
        runAnimators[(UnityEngine.Random.Range(0, runAnimators.Count))].SetTrigger(RunTrigger);

        yield return new WaitForSeconds(0.4f);
        // Replaces the stored handle so Hit and Death stop the newest cycle.
        mainCycleCorutine = StartCoroutine(mainCycle());
    }

    /// <summary>
    /// Takes a pooled acid object, moves it to the mouth and clears leftover motion from earlier
    /// use. It then pushes it toward the drill with a random spin.
    /// </summary>
    protected override void Attack()
    {
        GameObject acid = Evtebex.Utils.ResourceManager.Instance.GetFromPool<MainPathController.ObstacleToCreate.Obstacles>(MainPathController.ObstacleToCreate.Obstacles.Acid.ToString());
        acid.transform.parent = transform.parent;
        acid.transform.position = mouthPoint.position;
        Vector3 rot = new Vector3(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value) * 90;
        // Aims at a random spot within ±3 units of the drill along its up and right axes.
        Vector3 target = MainFlowController.currentFlowController.drillController.transform.position + MainFlowController.currentFlowController.drillController.transform.up * (UnityEngine.Random.value - 0.5f) * 6 + MainFlowController.currentFlowController.drillController.transform.right * (UnityEngine.Random.value - 0.5f) * 6;
        Vector3 dir = (target - acid.transform.position).normalized;
        Rigidbody rb = acid.GetComponent<Rigidbody>();
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
        if (rb != null)
        {
            // Force and torque are scaled by mass, so the launch speed does not depend on the
            // acid's mass.
            rb.AddForce(dir * rb.mass * 3000);
            rb.AddTorque(rot * rb.mass * 50);
        }
    }


    /// <summary>
    /// Post-hit sequence. It reuses the current setup's waits, then resumes the main loop in the
    /// same way mainCycle ends.
    /// </summary>
    IEnumerator HideInumerator()
    {
        yield return new WaitForSeconds(currentTimeSetup.waitTimeToOutAfterAttack);
        Hide(monsterUp);
        yield return new WaitForSeconds(currentTimeSetup.waitTimeToGetNewPosition);
        runRandomAnimation();

        yield return new WaitForSeconds(0.4f);
        mainCycleCorutine = StartCoroutine(mainCycle());
    }

    void Hide(Vector3 up)
    {
        // The position is read when the tween is created, so the move is relative to wherever the
        // body is at that moment.
        GoTweenConfig outConfig = new GoTweenConfig().position(transform.position - distanseToOut * up * 1.2f, false);
        outConfig.easeType = currentTimeSetup.easeTypeHide;
        Go.to(transform, currentTimeSetup.waitTimeToGetNewPosition, outConfig);
    }

    void Out(Vector3 up)
    {
        GoTweenConfig outConfig = new GoTweenConfig().position(transform.position + distanseToOut * up * 1.2f, false);
        outConfig.easeType = currentTimeSetup.easeTypeOut;
        Go.to(transform, currentTimeSetup.waitTimeToIn, outConfig);
    }

    void Death(AimObject aim)
    {
        StartCoroutine(waitSmallTimeBeforePlayerCompleteBoss());
    }

    /// <summary>
    /// After a one-second pause it stops the loop, pulls the body 90 units back along monsterUp,
    /// and hands control back to the tunnel. The object is disabled two seconds later.
    /// </summary>
    IEnumerator waitSmallTimeBeforePlayerCompleteBoss()
    {
        yield return new WaitForSeconds(1f);
        if (BossMusic != null)
        {
            MainFlowController.currentFlowController.ChangeMusicToFight(BossMusic, false);
        }
        StopCoroutine(mainCycleCorutine);
        GoTweenConfig newOutConfig = new GoTweenConfig().position(transform.position - distanseToOut * monsterUp * 3, false);
        newOutConfig.easeType = currentTimeSetup.easeTypeHide;
        Go.to(transform, 0.5f, newOutConfig);
        MainFlowController.currentFlowController.startInTunnel();
        MainFlowController.currentFlowController.shakePlayer(1, ShakeEffectController.ShakeType.Hit);
        yield return new WaitForSeconds(2f);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Mirrors the subscriptions made in Init.
    /// </summary>
    protected override void AfterDestroy()
    {
        bossAim.ActionDestroy -= Death;
        bossAim.Hit -= Hit;
        bossAim.Detect -= AimWasDetected;
        if (MainFlowController.currentFlowController != null)
        {
            MainFlowController.currentFlowController.startBoss -= StartBoss;
        }
    }
}
