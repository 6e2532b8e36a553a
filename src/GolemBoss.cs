/*
 * Drives a golem boss fight. Init hooks every aim object's Hit event, shows a random aim after
 * aimShowCD and subscribes to the flow controller's startBoss event. After 0.2 s it turns to face
 * back down the tunnel and detaches from the tunnel. Once the fight starts, mainCycle repeatedly
 * picks an attack from where the drill sits relative to GolemCenterPoint and triggers it on the
 * animator. Each aim hit costs one health point and schedules the next aim. At zero health the
 * death animation plays and the flow controller resumes the tunnel, and AfterDestroy removes the
 * event subscriptions.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GolemBoss : Boss
{
    private MainFlowController mainFlowController;
    public List<AimObject> aimListObject;
    public float aimShowCD;
    public float attackCD;
    public Animator GolemAnimator;
    public Transform GolemCenterPoint;
    private Transform drillVisual;
    /// <summary>
    /// This is the animator integer parameter that selects the attack animation. It is set just
    /// before the attack trigger fires.
    /// </summary>
    private string IntegerTrigger = "AttackType";
    public List<int> middleAttack;
    public List<int> leftAttack;
    public List<int> rightAttack;
    public List<int> upAttack;
    public List<int> downAttack;
    /// <summary>
    /// This is the radius, in the plane facing GolemCenterPoint, inside which only middle attacks
    /// are chosen.
    /// </summary>
    private float centerDistance = 27;
    public FuelAndRockeSpawner fuelAndRocketSpawner;
    public RandomAudio attackSound;

    public AudioSource deathSound;
    public AudioSource golemOnSound;

    private Vector3 down;
    private Tunnel myTunnel;
    private Vector3 footPoint;

    public float distanceToWall = 60;
    public float stepBackDistance = 10;

    protected override void Init()
    {
        mainFlowController = MainFlowController.currentFlowController;
        if (mainFlowController != null)
        {
            StartCoroutine(setStartPosition());
            drillVisual = mainFlowController.playerController.Drill;
        }
        else
        {
            switchOff();
        }
        // Every aim starts hidden, with lives equal to maxHealth, before the first one is shown.
        AllEndAimsAtStart();
        currentHealth = maxHealth;
        foreach(AimObject aim in aimListObject)
        {
            aim.Hit += Hit;
        }
        // The first aim appears aimShowCD seconds after Init, which can be before the fight itself
        // starts.
        StartCoroutine(showAimAfterSomeTime());
        if (MainFlowController.currentFlowController != null)
        {
            MainFlowController.currentFlowController.startBoss += StartBoss;
        }
    }

   

    protected override void StartBoss()
    {
        StartCoroutine(mainCycle());
        if (golemOnSound != null)
        {
            golemOnSound.Play();
        }
        if (BossMusic != null)
        {
            MainFlowController.currentFlowController.ChangeMusicToFight(BossMusic, true);
        }
        // These axes come from the tunnel read in setStartPosition, so StartBoss relies on that
        // having run. Because they are non-zero before the spawner is enabled, the spawner's
        // OnEnable keeps them.
        fuelAndRocketSpawner.up = myTunnel.transform.up;
        fuelAndRocketSpawner.right = myTunnel.transform.right;
        fuelAndRocketSpawner.forward = myTunnel.transform.forward;
        fuelAndRocketSpawner.enabled = true;
    }

   

    /// <summary>
    /// The parent tunnel is read 0.2 s after start, then the boss is unparented and stays in world
    /// space; enabled again while unparented, it has been placed already and stays.
    /// </summary>
    private IEnumerator setStartPosition()
    {
        yield return new WaitForSeconds(0.2f);
        if (transform.parent == null) yield break;
        if (mainFlowController.mainPathController != null)
        {
            myTunnel = transform.parent.GetComponent<Tunnel>();
        }
        if (myTunnel != null)
        {
            // This is world down flattened onto the tunnel's cross-section plane, so in a level
            // tunnel it is plain world down.
            down = Vector3.ProjectOnPlane(Vector3.down, myTunnel.transform.forward).normalized;
            transform.rotation = Quaternion.LookRotation(-myTunnel.transform.forward, -down);
            // The golem moves distanceToWall against its up, toward the tunnel wall, and
            // stepBackDistance along the tunnel's forward. With the defaults, that is 60 and 10
            // units.
            transform.position = transform.position - (transform.up * distanceToWall) - (transform.forward * stepBackDistance);
            transform.parent = null;
        }
    }

    private void AllEndAimsAtStart()
    {
        foreach(AimObject aim in aimListObject)
        {
            aim.OffAim();
            aim.Lives = maxHealth;
        }
    }

    protected override void Hit()
    {
        // Every hit schedules another aim aimShowCD later, even on the fatal hit, until the death
        // path stops coroutines.
        StartCoroutine(showAimAfterSomeTime());
        currentHealth--;
        if (!checkMonsterDeath())
        {
            GolemAnimator.SetTrigger(HitTrigger);
        }
        if (HitSound!=null)
        {
            HitSound.Play();
        }
    }

    private IEnumerator showAimAfterSomeTime()
    {
        yield return new WaitForSeconds(aimShowCD);
        // Random.Range with int bounds excludes the upper bound, so any aim from index 0 to Count
        // - 1 can be picked.
        aimListObject[UnityEngine.Random.Range(0, aimListObject.Count)].OnAim();
    }

    protected override bool checkMonsterDeath()
    {
        if (currentHealth <= 0)
        {
            GolemAnimator.SetTrigger(DeathTrigger);
            // This halts the attack loop and any pending aim. The fly-out coroutine is started
            // afterwards so it keeps running.
            StopAllCoroutines();
            StartCoroutine(flyAfterSomeSmallTime());
            if (BossMusic != null)
            {
                MainFlowController.currentFlowController.ChangeMusicToFight(BossMusic, false);
            }
            if (deathSound != null)
            {
                deathSound.Play();
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    private IEnumerator flyAfterSomeSmallTime()
    {
        yield return new WaitForSeconds(1f);
        MainFlowController.currentFlowController.startInTunnel();
    }

    private IEnumerator WhaitAndDestroy()
    {
        yield return new WaitForSeconds(10);
        gameObject.SetActive(false);
    }

    private void switchOff()
    {
        gameObject.SetActive(false);
    }

    private void Update()
    {
      
    }

    protected override void AfterEnable()
    {
        if (mainFlowController != null)
        {
            StartCoroutine(setStartPosition());
        }
    }

    protected override IEnumerator mainCycle()
    {
        // The wait is between half of attackCD and the full attackCD. For example, an attackCD of
        // 4 gives 2 to 4 s.
        yield return new WaitForSeconds(attackCD * (UnityEngine.Random.value*0.5f+0.5f));
        int attack = attackId();
        attackSound.PlayNewRandom();
        GolemAnimator.SetInteger(IntegerTrigger, attack);
        GolemAnimator.SetTrigger(AttackTrigger);
        // Each cycle continues by starting a new coroutine until coroutines are stopped.
        StartCoroutine(mainCycle());
    }   

    private int attackId()
    {
        if (drillVisual!=null)
        {
            // The drill's offset from the center is flattened onto the plane facing the golem. Its
            // length and its angles to the golem's up and right then choose the attack group.
            Vector3 drillProjectOntoCenter = Vector3.ProjectOnPlane(drillVisual.position-GolemCenterPoint.position, GolemCenterPoint.forward);
            float angleBetweenUp = Vector3.Angle(drillProjectOntoCenter, GolemCenterPoint.up);
            float angleBetweenRight = Vector3.Angle(drillProjectOntoCenter, GolemCenterPoint.right);
            float dist = drillProjectOntoCenter.magnitude;
            if (dist < centerDistance)
            {
                if (middleAttack != null)
                {
                    return middleAttack[UnityEngine.Random.Range(0, middleAttack.Count)];
                }
            }
            else
            {
                // Offsets within 45° of up use up attacks, and those from 135° use down attacks.
                // Those in between go right when under 90° from right, and left otherwise. For
                // example, an offset of 40 units straight along right gives 90° to up and 0° to
                // right, so a right attack is chosen.
                if (angleBetweenUp >=0 && angleBetweenUp <= 45 && upAttack != null)
                {
                    return upAttack[UnityEngine.Random.Range(0, upAttack.Count)];
                }
                else if (angleBetweenUp >= 135 && angleBetweenUp <= 180 && downAttack != null)
                {
                    return downAttack[UnityEngine.Random.Range(0, downAttack.Count)];
                }
                else if (angleBetweenUp > 45 && angleBetweenUp < 135)
                {
                    if (angleBetweenRight < 90)
                    {
                        if (rightAttack != null)
                        {
                            return rightAttack[UnityEngine.Random.Range(0, rightAttack.Count)];
                        }
                    }
                    else if (leftAttack != null)
                    {
                        return leftAttack[UnityEngine.Random.Range(0, leftAttack.Count)];
                    }
                }
            }
            // The result is 0 when the chosen list is null or no branch returns.
            return 0;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Detaching the handlers stops aim hits and later startBoss events from reaching a destroyed
    /// boss.
    /// </summary>
    protected override void AfterDestroy()
    {
        foreach (AimObject aim in aimListObject)
        {
            aim.Hit -= Hit;
        }
        if (MainFlowController.currentFlowController != null)
        {
            MainFlowController.currentFlowController.startBoss -= StartBoss;
        }
    }
}
