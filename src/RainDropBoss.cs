/*
 * Runs a rain-drop boss that travels ahead of the player down the tunnel. It switches between two
 * speed caps to keep its distance, its barrel tracks the drill and its body swings through random
 * turns. From StartBoss, the attack cycle runs BombAttack, then StreamAttack, FastBombAttack and
 * ShowAim, and then BombAttack again, with each stage starting the next and storing it in
 * curentCorutine. Bomb counts and stream length grow with the damage taken. A hit on the aim
 * restarts the cycle at BombAttack, costs one health point and starts a periodic slow bomb ahead
 * of the drill. At zero health the boss stops, tumbles and ends the tunnel cycle.
 */
using System.Collections;
using UnityEngine;

public class RainDropBoss : Boss
{
    private MainFlowController mainFlowController;
    private Transform drill;
    private Tunnel myStartTunnel;

    public Transform WaterStream;
    public ParticleSystem WaterStreamParticles;
    public Transform tank;
    public Transform aim;
    public Transform body;
    public AimObject aimObject;
    /// <summary>
    /// Speed rises by this many units per second squared until it reaches maxSpeed.
    /// </summary>
    private float acceleration = 80;
    private float speed = 0;
    public float maxSpeed;
    /// <summary>
    /// The upper and lower speed caps are derived in StartBoss, and Update switches maxSpeed
    /// between them.
    /// </summary>
    private float hightMaxSpeed;
    private float lowMaxSpeed;
    public Animator animator;
    public Transform aimObjectForBarrel;
    /// <summary>
    /// This is how fast, in units per second, the barrel's aim point drifts toward the drill.
    /// </summary>
    private float aimMoveSpeed = 35;

    public AudioSource FireWater;
    private int sign = 1;
    public AudioSource Stream;
    public FuelAndRockeSpawner fuelAndRocketSpawner;

    /// <summary>
    /// Tunnel axes are read in setStartPosition and also passed to the fuel and rocket spawner.
    /// </summary>
    private Vector3 down = new Vector3();
    private Vector3 forward = new Vector3();
    private Vector3 right = new Vector3();

    /// <summary>
    /// The boss's distance to this object decides which speed cap applies.
    /// </summary>
    private Transform tieldObj;

    private float waitTime = 2;

    private float circleRadius;
    Vector3 startBodyRotation;

    private Vector3 lastBodyPosition;

    private Vector3 lastPosition;

    /// <summary>
    /// This holds the running stage of the attack cycle, so Hit can stop it and restart the cycle.
    /// </summary>
    private Coroutine curentCorutine;

    private float pushSlow = 40;
    private float pushFast = 80;

    private float speedForceCoef = 5000;

    /// <summary>
    /// This is the repeating slow-bomb loop. Once started, it stays non-null, so it starts only
    /// once.
    /// </summary>
    private Coroutine middle;


    protected override void Init()
    {
        mainFlowController = MainFlowController.currentFlowController;
        if (mainFlowController != null)
        {
            StartCoroutine(setStartPosition());
            drill = mainFlowController.playerController.Drill;
        }
        else
        {
            switchOff();
            // Without a flow controller, the boss is switched off and none of the setup below
            // runs.
            return;
        }
        aimObject.Hit += Hit;
        currentHealth = maxHealth;
        tieldObj = mainFlowController.playerController.TieldObject;
        if (MainFlowController.currentFlowController != null)
        {
            MainFlowController.currentFlowController.startBoss += StartBoss;
        }

        // At Init, speed is still 0, and with zero power this bomb gets no velocity. It is taken
        // from the pool at the aim position and deactivated.
        CreateWaterBomb(0, 5, new Vector3(0,0,0), aim.position, false);
        aimObject.OffAim();

        StartCoroutine(SetsomeParametrsAfterSaveTime());
        // Unparented, the barrel's aim point moves only through LoakAtPlayer and no longer follows
        // the boss's transform.
        aimObjectForBarrel.parent = null;
        // SimpleBodyRotaion keeps these x and z angles and changes only y.
        startBodyRotation = body.localRotation.eulerAngles;
        WaterStream.gameObject.SetActive(false);
        WaterStreamParticles.Stop();
    }

    private IEnumerator laughtSomeTime()
    {
        MainBossSound.Play();
        // The boss laughs again every 15 to 20 s.
        yield return new WaitForSeconds(15 + Random.value*5);
        StartCoroutine(laughtSomeTime());
    }

    private IEnumerator SetsomeParametrsAfterSaveTime()
    {
        // The 0.3 s wait falls after setStartPosition's 0.2 s wait, so by then that coroutine may
        // have set circleRadius and the tunnel axes used below.
        yield return new WaitForSeconds(0.3f);
        StartCoroutine(SimpleRotaionInTunnel());
        SimpleMove();
    }

    protected override void StartBoss()
    {
        maxSpeed = mainFlowController.mainPathController.mainObject.speedIWant;
        // For a speedIWant of 100, the caps are 120 and 90. The boss starts at the higher cap.
        hightMaxSpeed = maxSpeed*1.2f;
        lowMaxSpeed = maxSpeed*0.9f;
        curentCorutine = StartCoroutine(BombAttack());
        maxSpeed = hightMaxSpeed;
        StartCoroutine(laughtSomeTime());
        if (BossMusic != null)
        {
            MainFlowController.currentFlowController.ChangeMusicToFight(BossMusic, true);
        }
        // Non-zero axes set before enabling are kept by the spawner's own setup.
        fuelAndRocketSpawner.up = -down;
        fuelAndRocketSpawner.forward = forward;
        fuelAndRocketSpawner.right = right;
        fuelAndRocketSpawner.enabled = true;
    }

    private IEnumerator setStartPosition()
    {
        yield return new WaitForSeconds(0.2f);
        if (transform.parent == null) yield break;
        if (mainFlowController.mainPathController != null)
        {
            myStartTunnel = transform.parent.GetComponent<Tunnel>();
        }
        if (myStartTunnel != null)
        {
            down = Vector3.ProjectOnPlane(Vector3.down, myStartTunnel.transform.forward).normalized;
            forward = myStartTunnel.transform.forward;
            right = myStartTunnel.transform.right;
            // The body is later placed on a circle 5 units inside the tunnel radius.
            circleRadius = myStartTunnel.TunnelR - 5;
            transform.parent = null;
           
        }
    }

    private void switchOff()
    {
        gameObject.SetActive(false);
    }

    protected override void AfterEnable()
    {
        if (mainFlowController != null)
        {
            StartCoroutine(setStartPosition());
        }
    }

    private void Update()
    {
        if (maxSpeed>0)
        {
            // From rest, reaching a cap of 120 takes 120 / 80 = 1.5 s.
            speed = Mathf.Min(speed + acceleration * Time.deltaTime, maxSpeed);
            transform.position = transform.position + forward * speed * Time.deltaTime;
            // Within 70 units of tieldObj the boss uses the higher cap, and beyond 150 it uses the
            // lower one. In between, the current cap is kept.
            if (Vector3.Distance(transform.position, tieldObj.position)<70)
            {
                maxSpeed = hightMaxSpeed;
            }
            else if (Vector3.Distance(transform.position, tieldObj.position)>150)
            {
                maxSpeed = lowMaxSpeed;
            }
        }
        LoakAtPlayer();
        BodyRotationUpdate();
    }

    private void LoakAtPlayer()
    {
        // The aim point moves toward the drill at aimMoveSpeed and is also carried forward at the
        // boss's speed, so it keeps pace with the tunnel motion.
        aimObjectForBarrel.position = aimObjectForBarrel.position +
            (drill.position - aimObjectForBarrel.position).normalized * Time.deltaTime * aimMoveSpeed
            + forward * speed * Time.deltaTime;
        // The tank looks at the aim point, with a further 90° turn about its local x axis.
        Quaternion newRotation = Quaternion.LookRotation((aimObjectForBarrel.position-tank.position), -transform.up) * Quaternion.Euler(90, 0, 0);
        tank.transform.rotation = newRotation;
    }

    

    private void SimpleMove()
    {
        // The body is placed circleRadius below the boss along the boss's up. This runs once,
        // after the setup delay.
        body.position = transform.position - transform.up * circleRadius;
    }

    private void BodyRotationUpdate()
    {
        
    }

    private void SimpleBodyRotaion(float _yRotation)
    {
        // The body turns to the given y angle over 1 s with sine easing, keeping its starting x
        // and z.
        Quaternion newRotation = Quaternion.Euler(startBodyRotation.x, _yRotation, startBodyRotation.z);
        GoTweenConfig newRotateConfig = new GoTweenConfig().localRotation(newRotation, false);
        newRotateConfig.easeType = GoEaseType.SineInOut;
        Go.to(body, 1, newRotateConfig);
    }
    
    private IEnumerator SimpleRotaionInTunnel()
    {
        // This picks a random up direction across the tunnel for a look rotation that faces back
        // along the tunnel.
        Vector3 way = (Random.value - 0.5f) * down +
            (Random.value - 0.5f) * right;

        Quaternion newRotation = Quaternion.LookRotation(-forward, way.normalized);

        float angle = Quaternion.Angle(transform.rotation, newRotation);
        // A target less than 45° from the current rotation has its up direction flipped, which
        // gives a larger turn.
        if (angle < 45)
        {
            way *=-1;
            newRotation = Quaternion.LookRotation(-forward, way.normalized);
        }
        angle = Quaternion.Angle(transform.rotation, newRotation);
        // The side of the new up direction, relative to the boss's right, sets whether the body
        // swings to +120° or -120°.
        float helpAngle = Vector3.Angle(way, transform.right) - 90;
        // When the turn finishes, the next random turn starts, but only while the object is
        // active.
        GoTweenConfig newRotateConfig = new GoTweenConfig().localRotation(newRotation, false).onComplete(e => { if (gameObject.activeSelf) StartCoroutine(SimpleRotaionInTunnel()); });
        newRotateConfig.easeType = GoEaseType.SineInOut;
        // Turns run at 60° per second, so a 90° turn takes 1.5 s. The body swing starts 1 s before
        // the boss turns.
        float turnTime = angle / 60;
        SimpleBodyRotaion(Mathf.Sign(helpAngle)*120);
        yield return new WaitForSeconds(1);
        Go.to(transform, turnTime, newRotateConfig);
    }

    private IEnumerator StreamAttack()
    {
        WaterStreamParticles.Clear();
        WaterStream.gameObject.SetActive(true);
        WaterStreamParticles.Play();
        // Over 1 s, the stream stretches to a y scale of 40 and moves 40 units down.
        GoTweenConfig newScaleConfig = new GoTweenConfig().vector3YProp("localScale", 40, false).localPosition(new Vector3(0, -40, 0),false);
        Go.to(WaterStream, 1, newScaleConfig);
        Stream.volume = 1;
        Stream.Play();
        yield return new WaitForSeconds(1);
        // After the 1 s grow, the stream stays on for the damage taken plus 2 s. For example,
        // maxHealth 5 and currentHealth 3 give 4 s.
        yield return new WaitForSeconds(maxHealth - currentHealth+2);
        GoTweenConfig newScale = new GoTweenConfig().vector3YProp("localScale", 0.1f, false).localPosition(new Vector3(0, 0, 0), false);
        Go.to(WaterStream, 1, newScale);
        // The volume fades to 0 over 0.5 s, and the sound stops afterwards only if the boss is
        // still active.
        GoTweenConfig fadeOutConfig = new GoTweenConfig().floatProp("volume", 0, false).onComplete(e=> { if (gameObject.activeSelf) {Stream.Stop(); } });
        Go.to(Stream, .5f, fadeOutConfig);
        yield return new WaitForSeconds(2);
        // The next stage is started before the stream object is hidden.
        curentCorutine = StartCoroutine(FastBombAttack());
        WaterStream.gameObject.SetActive(false);
        WaterStreamParticles.Stop();
    }

    private IEnumerator BombAttack()
    {
        yield return new WaitForSeconds(waitTime);
        // This fires the damage taken plus 4 bombs, one every 0.25 s. With no damage yet, that is
        // 4 bombs over about 1 s.
        for (int i = 0; i<maxHealth - currentHealth + 4; i++)
        {
            // Each bomb starts at the aim point and heads toward the barrel's aim point at
            // pushFast, on top of the boss's forward speed.
            CreateWaterBomb(pushFast, 8, aimObjectForBarrel.position, aim.position, true);
            yield return new WaitForSeconds(0.25f);
        }
        curentCorutine = StartCoroutine(StreamAttack());
    }
    private IEnumerator createMiddleBombs()
    {
        // The delay equals currentHealth in seconds, so the bombs come faster as health drops.
        yield return new WaitForSeconds(currentHealth);
        // The bomb starts 240 units ahead of the drill and moves back toward the drill's position
        // at pushSlow. It has scale 15 and bursts after 12.
        CreateWaterBomb(pushSlow, 15, drill.position, drill.position + forward * 240, true,12);
        middle = StartCoroutine(createMiddleBombs());
    }

    private IEnumerator FastBombAttack()
    {
        yield return new WaitForSeconds(0.4f);
        // This fires the damage taken plus 2 bombs, which is two fewer than BombAttack.
        for (int i = 0; i < maxHealth - currentHealth + 2; i++)
        {
            CreateWaterBomb(pushFast, 8, aimObjectForBarrel.position, aim.position, true);
            yield return new WaitForSeconds(0.25f);
        }
        curentCorutine = StartCoroutine(ShowAim());
    }

    private IEnumerator ShowAim()
    {
        aimObject.OnAim();
        // The aim stays open to hits for 3 s, and then the cycle returns to BombAttack.
        yield return new WaitForSeconds(3);
        aimObject.OffAim();
        curentCorutine = StartCoroutine(BombAttack());
    }

    /// <summary>
    /// Pooled bombs are reset each time: position, a small starting scale tweened to _scaleFactor
    /// over 0.5 s, velocity, burst timer and detect radius.
    /// </summary>
    private void CreateWaterBomb(float power,float _scaleFactor, Vector3 aimPoint,Vector3 startPosition,bool Enable=true,int burstTime = 3)
    {
        SimpleBomb bomb = Evtebex.Utils.Singletone<Evtebex.Utils.ResourceManager>.Instance.GetFromPool<MainPathController.ObstacleToCreate.Obstacles>(MainPathController.ObstacleToCreate.Obstacles.WaterBomb.ToString()).GetComponent<SimpleBomb>();
        FireWater.Play();
        bomb.transform.position =startPosition;
        bomb.visual.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        GoTweenConfig newScaleConfig = new GoTweenConfig().scale(_scaleFactor,false);
        Go.to(bomb.visual, 0.5f, newScaleConfig);
        MoveObjectInTheWay moveInTheWayScript = bomb.GetComponent<MoveObjectInTheWay>();
        if (moveInTheWayScript == null)
        {
            moveInTheWayScript = bomb.gameObject.AddComponent<MoveObjectInTheWay>();
        }
         // Velocity is the boss's forward speed plus power along the aim direction. At speed 100
         // and power 80, a bomb keeps up with the boss while drifting 80 units per second toward
         // its target.
         moveInTheWayScript.MoveObject(speed * forward + (aimPoint - startPosition).normalized* power);
        bomb.Init(mainFlowController);
        bomb.BurstAftersomeTime(burstTime);
        // The detect radius is the scale factor truncated to an int, so a scale of 8 gives a
        // radius of 8.
        bomb.bombDetectRadius =(int)_scaleFactor;
        if (!Enable)
        {
            bomb.gameObject.SetActive(false);
        }
    }

    protected override void Hit()
    {
        // Each hit stops the current stage and restarts the cycle at BombAttack.
        StopCoroutine(curentCorutine);
        curentCorutine = StartCoroutine(BombAttack());
        currentHealth--;
        checkMonsterDeath();
    }

    protected override bool checkMonsterDeath()
    {
        if (currentHealth <= 0)
        {
            // Stops the attack cycle, the laughing and the middle bombs, and turns the aim off.
            // The fly-out coroutine starts after this so it keeps running.
            StopAllCoroutines();
            aimObject.OffAim();
            StartCoroutine(outCicleAfterSomeSmallTime());
            animator.enabled = true;
            animator.SetTrigger(DeathTrigger);
            speed = 0;
            maxSpeed = 0;
            GoTweenConfig newRotateConfig = new GoTweenConfig().rotation(Quaternion.Euler(Random.value * 360,Random.value * 360,Random.value * 360), false);
            Go.to(transform, 5, newRotateConfig);
            if (BossMusic != null)
            {
                MainFlowController.currentFlowController.ChangeMusicToFight(BossMusic, false);
            }
            return true;
        }
        else
        {
            // The slow-bomb loop starts on the first non-lethal hit. After that, middle stays set
            // and the loop is not started again.
            if (middle == null)
            {
                middle = StartCoroutine(createMiddleBombs());
            }
            return false;
        }
    }

    /// <summary>
    /// One second after death the tunnel cycle ends, and 5 s later the boss deactivates.
    /// </summary>
    private IEnumerator outCicleAfterSomeSmallTime()
    {
        yield return new WaitForSeconds(1f);
        mainFlowController.offTunnelCycle();
        yield return new WaitForSeconds(5f);
        gameObject.SetActive(false);
    }
}
