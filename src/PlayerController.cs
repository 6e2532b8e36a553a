/*
 * Moves the player's drill through a level. Init subscribes handlers to MainFlowController events,
 * applies saved upgrades and starts a once-per-second fuel loop. The level flow then calls
 * startPosition, startPlay, landDrill, or the damage and pickup handlers. Each frame, Update moves
 * the camera rig onto the collider object and raycasts back toward it to find an aim point, and it
 * sets a flag so the next FixedUpdate pushes and turns the drill's rigidbody toward that point.
 * When health or fuel runs out, Death slows the path, waits a second and shows the end window.
 * OnDestroy removes each handler Init added.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Serialization;
using System.Collections.Generic;
using GoEase;
using Evtebex.Utils;


public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Set by Init. Start already calls RocketCount through it, so Init must run before Start.
    /// </summary>
    private MainFlowController mainFlowController;
    public Transform CameraParent;
    public Transform CameraLook;
    public Transform CapsuleColliderObj;

    public Transform AimObject;
    public Transform DrillView;
    public Transform Drill;
    public Transform ShotAim;
    public ObjectFolower _ObjectFolower;
    public Landing landing;
    public Transform HideSkyBoxInTheHole;

    public TieldTest tield;

    public Transform eyeObject;

    public Transform particlesWhite;

    public Transform particlesBlack;

    public Transform DeathWindow;

    public Transform TunnelWay;
    public Transform TieldObject;

    public LevelOpen lOpen;
    public LevelOpen lOpenFreeMode;



    public SimpleBomb playerEngine;

    public Sprite endWindowIfFuelOver;
    public UnityEngine.UI.Image imageWindowDeath;



    public enum Weapons
    {
        Simple
    }

    public Weapons WeaponView = Weapons.Simple;


    private float CameraRadius;

    private CapsuleCollider capsuleCol;

    /// <summary>
    /// Collected by getNuts and added to saved money by the death sequence.
    /// </summary>
    public int Nuts = 0;

    /// <summary>
    /// Set by landDrill. Once true, Update stops moving the camera rig and FuelControll stops
    /// burning fuel.
    /// </summary>
    private bool iAmLandingNow = false;

    /// <summary>
    /// Both maxima are replaced by upgraded values in AfterInit, and the current values are
    /// refilled to them.
    /// </summary>
    public float Health = 100;
    private float maxHealth = 100;

    public float Fuel = 50;
    private float maxFuel = 50;

    public float Rocket = 5;
    private float maxRocket = 5;

    public int LevelEndScore = 0;

    public Material CursorCanFire;
    public Material CursorNoRocket;


    /// <summary>
    /// Force multiplier used in FixedUpdate. AfterInit upgrades it; landDrill later sets it to
    /// 40000, offRotationAndSlowSpeed to 20000 and the death sequence to 10000.
    /// </summary>
    public float thrust = 40000;
    float torque = 40000;
    /// <summary>
    /// Scales the distance from the collider's front end to the aim hit point in GetAimPosition.
    /// </summary>
    float coef = 2;

    /// <summary>
    /// Not serialized, so these three always start from the initializer values and the inspector
    /// cannot change them.
    /// </summary>
    [System.NonSerialized]
    public float aimShotSpeedMult = 4;

    [System.NonSerialized]
    public float maxAimSpeed = 10;

    [System.NonSerialized]
    public float distanceToShotAim = 8;

    Rigidbody drillRigidbody;

    /// <summary>
    /// While true, Update skips GetAimPosition, so DrillTargetPoint and the cursor keep their last
    /// values. startPosition and offDrillController set it; OnControllsAfterSmallTime clears it.
    /// </summary>
    bool noAimController = false;
    /// <summary>
    /// Set only by startPlay. It gates aiming, camera following and fuel burning.
    /// </summary>
    bool iAmPlaying = false;
    float smallTimeToOnDrillControll = 2;

    /// <summary>
    /// Handle of the latest FuelControll run. Each run replaces it with its successor, so Death
    /// stops the one that is pending.
    /// </summary>
    public Coroutine fuelControll;

    /// <summary>
    /// Path position the follower must pass before the skybox is removed.
    /// </summary>
    float smallDistance = 150;
    /// <summary>
    /// Duration of the radius tween. It is also the height tween's duration unless the radius
    /// shrinks sharply; then smalTimeHeight is used.
    /// </summary>
    float smalTime = 0.5f;
    float smalTimeHeight = 3;

    /// <summary>
    /// Update sets this and FixedUpdate clears it, so forces are applied at most once per rendered
    /// frame even when several physics steps run between frames.
    /// </summary>
    bool canRecalculatePhysics = false;

    /// <summary>
    /// Keeps getHit from calling Death more than once.
    /// </summary>
    bool notDead = true;

    Vector3 moveDirection;

    public bool stopDrillRotation = false;
    Vector3 DrillTargetPoint;

    Vector3 rotDirection;

    Vector3 lastCamPosition;
    Quaternion rotQuaternion;
    bool noRotation = false;

    /// <summary>
    /// Captured by WeStopInTheTunnel. While fixForwardMoveDirrection is set it dominates the
    /// drill's turning direction.
    /// </summary>
    public Vector3 Vector3ForwardMoveDirrection;
    bool fixForwardMoveDirrection;
    float normalAngularDrag = 5;
    /// <summary>
    /// Name of the tunnel set last announced, so each set is announced only when it changes.
    /// </summary>
    string lastTunnelName;

    /// <summary>
    /// Half-angle in degrees that the cursor covers, seen from the camera rig. Recomputed in
    /// SetShotAimPosition.
    /// </summary>
    [System.NonSerialized]
    public float maxAngleForShotAim;

    float speedToPoint = 0;
    float startSpeed;

    float angularDragWhenChangeTunnel;

    /// <summary>
    /// True while health is below 30% of maximum, so the low-health effects switch only on crossing
    /// that line.
    /// </summary>
    bool lowHealth = false;

    public Transform DeathWindowInFreeMode;

    private bool FreeMode;

    /// <summary>
    /// Subscribes the handlers and initialises the engine. AfterInit then applies upgrades and
    /// starts the fuel loop. Both death windows are hidden and deactivated so they appear only
    /// through the death sequence.
    /// </summary>
    public void Init(MainFlowController _mainFlowController)
    {
        this.mainFlowController = _mainFlowController;
        mainFlowController.ChangeAreaColliderSize +=
            changeAreaRadiusCollider;
        mainFlowController.getHit += getHit;
        mainFlowController.getHealth += getHealth;
        mainFlowController.startParametrs += startPosition;
        mainFlowController.startPlayLevel += startPlay;
        mainFlowController.landDrill += landDrill;
        mainFlowController.offDrillControllers += offDrillController;
        mainFlowController.ChangeAreaCameraSize += changeAreaCameraCollider;
        mainFlowController.stopInTunnel += WeStopInTheTunnel;
        mainFlowController.startInTunnel += WeStartInTheTunnel;
        mainFlowController.getFuel += getFuel;
        mainFlowController.getNut += getNuts;
        mainFlowController.getRocket += getRocket;
        playerEngine.Init(mainFlowController);
        AfterInit();

        MyMath.HidePanel(DeathWindow.transform, 0.5f);
        DeathWindow.gameObject.SetActive(false);

        MyMath.HidePanel(DeathWindowInFreeMode.transform, 0.5f);
        DeathWindowInFreeMode.gameObject.SetActive(false);

    }

    void AfterInit()
    {
        // The weapon upgrade is read twice, with a third argument of 0 and 1. The first result
        // scales ShotAim in x and y; the second becomes the rocket count.
        maxHealth = DataSave.getCurrentUpgrade(maxHealth, DataSave.upgradeType.health);
        thrust = DataSave.getCurrentUpgrade(thrust, DataSave.upgradeType.speed);
        maxFuel = DataSave.getCurrentUpgrade(maxFuel, DataSave.upgradeType.fuel);
        float aimScale = DataSave.getCurrentUpgrade(1, DataSave.upgradeType.weapon, 0);
        Rocket = DataSave.getCurrentUpgrade(Rocket, DataSave.upgradeType.weapon, 1);
        ShotAim.localScale = new Vector3(aimScale, aimScale, 1);
       
        Health = maxHealth;
        Fuel = maxFuel;
        capsuleCol = CapsuleColliderObj.GetComponent<CapsuleCollider>();
        drillRigidbody = Drill.GetComponent<Rigidbody>();
        // Remembered so CheckDrillHealthState can restore the drag after low health lowers it to
        // 1.
        normalAngularDrag = drillRigidbody.angularDrag;
        // The loop starts before play but only burns fuel once iAmPlaying is set.
        fuelControll = StartCoroutine(FuelControll());
    }

    void Start()
    {
        mainFlowController.RocketCount.Invoke((int)Rocket);
    }

    /// <summary>
    /// The flag set here lets the next FixedUpdate apply one round of force and torque toward the
    /// target GetAimPosition computed.
    /// </summary>
    void Update()
    {
        if (iAmPlaying)
        {
            if (!iAmLandingNow)
            {
                if (_ObjectFolower != null)
                {
                    _ObjectFolower.RefreshPosition();

                }
                SetCameraPosition();
              
            }
            canRecalculatePhysics = true;
            if (!noAimController)
            {
                GetAimPosition();
            }
        }
        // Runs even before play and during landing, so the rig always matches the collider's
        // rotation.
        SetCameraRotation();
    }

    /// <summary>
    /// Each run handles one tick, then waits a second and starts a new copy of itself. While
    /// playing and not landing, a tick burns one unit and reports the fuel fraction clamped to
    /// 0..1.
    /// </summary>
    IEnumerator FuelControll()
    {
        if (iAmPlaying && !iAmLandingNow)
        {
            Fuel--;
            mainFlowController.fuelPercent(Mathf.Max(0, Mathf.Min(1, Fuel / maxFuel)));
            // With maxFuel 50, the warning is on while Fuel is below 10.
            if (Fuel < maxFuel * 0.2f)
            {
                mainFlowController.lowFuel(true);
            }
            else
            {
                mainFlowController.lowFuel(false);
            }
            if (Fuel == 0)
            {
                // The fuel-over sprite is set before Death, so the end window shows why the run
                // ended.
                imageWindowDeath.sprite = endWindowIfFuelOver;
                Death();
            }
        }
        yield return new WaitForSeconds(1);
        fuelControll = StartCoroutine(FuelControll());
    }

    void FixedUpdate()
    {
        if (canRecalculatePhysics)
        {
            canRecalculatePhysics = false;
            // The target offset is not normalized, so the force grows with distance. With a target
            // 2 units away and thrust 40000, the force is 80000 along that line.
            moveDirection = DrillTargetPoint - Drill.position;
            drillRigidbody.AddForce(moveDirection * thrust);
            // This blend comes after the force, so it only affects turning. It takes 70% of the
            // stored tunnel direction and 30% of the current offset.
            if (fixForwardMoveDirrection)
            {
                moveDirection = Vector3.Lerp(Vector3ForwardMoveDirrection, moveDirection, 0.3f);
            }
            if (!noRotation)
            {
                // The camera's movement since the last applied step gives the travel direction. A
                // tenth of the target offset tilts it, and RotateTowards limits the turn to one
                // radian per step.
                Vector3 newMoveDirrection = ((CameraLook.transform.position - lastCamPosition).normalized);
                rotDirection = Vector3.RotateTowards(Drill.forward, newMoveDirrection + moveDirection / 10, 1, 0.0f);
                rotQuaternion = Quaternion.FromToRotation(Drill.forward, rotDirection);

                float angle;
                Vector3 axis;
                rotQuaternion.ToAngleAxis(out angle, out axis);


                // Torque is proportional to the angle in degrees, so larger misalignments turn the
                // drill harder.
                drillRigidbody.AddTorque(axis * angle * torque);
            }
            // Only updated on steps that actually run, so the next step measures the camera's
            // movement across the whole gap.
            lastCamPosition = CameraLook.transform.position;
        }
    }

    /// <summary>
    /// Stores the camera's last displacement, not normalized, as the direction to hold. Death also
    /// calls this.
    /// </summary>
    void WeStopInTheTunnel()
    {
        Vector3ForwardMoveDirrection = CameraLook.transform.position - lastCamPosition;
        fixForwardMoveDirrection = true;
    }

    void WeStartInTheTunnel()
    {
        fixForwardMoveDirrection = false;
    }

    public void SetCameraPosition()
    {
        CameraParent.transform.position = CapsuleColliderObj.transform.position;
    }

    public void SetCameraRotation()
    {
        CameraParent.transform.rotation = CapsuleColliderObj.transform.rotation;
    }

    void GetAimPosition()
    {
        // The ray starts 70 units ahead of CameraLook and points back toward it over 70 units.
        // This finds where the view line meets the collider object; if nothing is hit, point stays
        // at Vector3.zero.
        Ray ray = new Ray(CameraLook.transform.position + CameraLook.transform.forward * 70, -CameraLook.transform.forward);
        RaycastHit[] hits = Physics.RaycastAll(ray, 70);
        Vector3 point = Vector3.zero;
        foreach (RaycastHit hit in hits)
        {
            if (hit.transform == CapsuleColliderObj.transform)
            {
                point = hit.point;
            }
        }

        // Front end of the collider: its position plus forward times half its height.
        Vector3 Startpoint = CapsuleColliderObj.transform.forward * CapsuleColliderObj.GetComponent<CapsuleCollider>().height / 2 + CapsuleColliderObj.position;

        // The movement target reaches at least 5 units from the front end, while the cursor aim
        // has no minimum. For a hit 2 units away with coef 2, the distances are max(5, 4) = 5 and
        // 4.
        Vector3 newDirection = (point - Startpoint).normalized * Mathf.Max(5, (point - Startpoint).magnitude * coef) + Startpoint;
        Vector3 newDrillAim = (point - Startpoint).normalized * Mathf.Max(0, (point - Startpoint).magnitude * coef) + Startpoint;

        // Pulls the target back onto a sphere of radius height/2 around the collider's position.
        // With height 20, DrillTargetPoint is always 10 units out, in the aimed direction.
        newDirection = (newDirection - CapsuleColliderObj.position).normalized * CapsuleColliderObj.GetComponent<CapsuleCollider>().height / 2 + CapsuleColliderObj.position;
        

        DrillTargetPoint = newDirection;

        SetShotAimPosition(newDrillAim);
    }

    void SetShotAimPosition(Vector3 newDrillAim)
    {
        // The cursor's goal lies distanceToShotAim (8) units from the camera rig, toward the aim.
        Vector3 cursorTarget = (newDrillAim - CameraParent.position).normalized * distanceToShotAim + CameraParent.position;
        float distanceToPoint = Vector3.Distance(cursorTarget, ShotAim.position);
        // The speed is at least maxAimSpeed × aimShotSpeedMult = 40 units/s and grows with
        // distance. The step is capped by the remaining distance, so the cursor never overshoots.
        speedToPoint = Mathf.Max(maxAimSpeed, distanceToPoint) * aimShotSpeedMult;
        ShotAim.position += (cursorTarget - ShotAim.position).normalized * Mathf.Min(distanceToPoint, speedToPoint * Time.deltaTime);
        ShotAim.forward = -(CameraParent.position - ShotAim.position).normalized;
        // With scale 1: atan(0.5 / 8) ≈ 0.0625 rad ≈ 3.58°.
        maxAngleForShotAim = Mathf.Atan(ShotAim.localScale.x * 0.5f / distanceToShotAim) / Mathf.PI * 180;
    }

    /// <summary>
    /// Freezes the drill as kinematic and turns off following and aiming. It places the rig and the
    /// drill, and faces the drill away from startPoint. The speed is held until startPlay.
    /// </summary>
    void startPosition(Transform startPoint, Transform drillStartPoint, float _startSpeed)
    {
        _ObjectFolower.enabled = false;
        noAimController = true;
        Drill.GetComponent<Rigidbody>().isKinematic = true;
        AimObject.GetComponent<MeshRenderer>().enabled = false;
        this.transform.position = startPoint.position;
        Drill.transform.position = drillStartPoint.position;
        Drill.transform.forward = (drillStartPoint.position - startPoint.position).normalized;
        startSpeed = _startSpeed;

    }

    /// <summary>
    /// Controls return only after OnControllsAfterSmallTime waits smallTimeToOnDrillControll
    /// seconds, 2 by default. Until then the drill stays kinematic.
    /// </summary>
    void startPlay()
    {
        _ObjectFolower.enabled = true;
        mainFlowController.shakePlayer(0, ShakeEffectController.ShakeType.Start);
        tield.enabled = true;
        eyeObject.gameObject.SetActive(false);
        mainFlowController.changeSpeed(startSpeed);
        StartCoroutine(OnControllsAfterSmallTime());
        StartCoroutine(waitSomeDistanceToHideSkyBox());
        StartCoroutine(CheckNotificationThread());
        iAmPlaying = true;
    }

    IEnumerator OnControllsAfterSmallTime()
    {
        yield return new WaitForSeconds(smallTimeToOnDrillControll);
        Drill.GetComponent<Rigidbody>().isKinematic = false;
        _ObjectFolower.CanRotate();
        noAimController = false;
    }

    /// <summary>
    /// Checks every 0.2 s by starting a fresh copy of itself. Once the followed object passes path
    /// position 150, it clears the skybox and hides the hole cover.
    /// </summary>
    IEnumerator waitSomeDistanceToHideSkyBox()
    {
        yield return new WaitForSeconds(0.2f);
        if (smallDistance < _ObjectFolower.objectThatIFolow.PositionInPath)
        {
            RenderSettings.skybox = null;
            HideSkyBoxInTheHole.gameObject.SetActive(false);
        }
        else
        {
            StartCoroutine(waitSomeDistanceToHideSkyBox());
        }
    }

    /// <summary>
    /// Runs every half second and looks up the tunnel at the follower's distance. A notification
    /// fires only when the set's name differs from the last one announced.
    /// </summary>
    IEnumerator CheckNotificationThread()
    {
        yield return new WaitForSeconds(0.5f);
        Tunnel currentTunnelForPlayer = _ObjectFolower.objectThatIFolow.returnTunnelForPlayer(_ObjectFolower.distance);
        if (currentTunnelForPlayer!=null && currentTunnelForPlayer.mySet.name != lastTunnelName)
        {
            lastTunnelName = currentTunnelForPlayer.mySet.name;
            makeTunnelNotification(currentTunnelForPlayer.mySet);
        }
        StartCoroutine(CheckNotificationThread());
    }

    void makeTunnelNotification(MainPathController.TunnelSet set)
    {
        // NoteType chooses between showing the set's name, its label, or a typed notification. Any
        // other value shows nothing.
        switch (set.NoteType)
        {
            case MainPathController.TunnelSet.noteType.name:
                {
                    mainFlowController.simpleNotification(set.name, set.noteTime);
                }
                break;

            case MainPathController.TunnelSet.noteType.label:
                {
                    mainFlowController.simpleNotification(set.label, set.noteTime);
                }
                break;
            case MainPathController.TunnelSet.noteType.notification:
                {
                    mainFlowController.simpleNotificationWithType(set.notificationType, set.noteTime);
                }
                break;
            default:
                break;
        }
        Tunnel nextNodeTunnel = _ObjectFolower.objectThatIFolow.returnNextTunnel();
        // The tunnel picture is shown only when the next tunnel is short and of a different type
        // than the current one.
        if (nextNodeTunnel.mySet.type != set.type)
        {
            if (nextNodeTunnel.mySet.type == MainPathController.Tunnels.shortTunnel)
            {
                mainFlowController.centerImageNotification(1, NotificationController.centerNoteImageType.tunnel);
            }
            
        }
        // A boss set adds the monster image regardless of the tunnel picture.
        if (set.boss)
        {
            mainFlowController.centerImageNotification(1, NotificationController.centerNoteImageType.monster);
        }

        
    }

    /// <summary>
    /// Resets thrust and hands the drill, view, rig and camera to the landing component. The rig is
    /// reparented to this object's parent, and the follower is destroyed, so later code checks it
    /// for null.
    /// </summary>
    void landDrill(Transform endPoint)
    {
        thrust = 40000;
        mainFlowController.landingNotification(true);
        landing.Init(endPoint, Drill, DrillView, _ObjectFolower.transform, CameraParent.transform, CameraLook, _ObjectFolower.objectThatIFolow.speed, mainFlowController, CapsuleColliderObj);
        CameraParent.transform.parent = transform.parent;
        iAmLandingNow = true;
        Destroy(_ObjectFolower);
    }

    /// <summary>
    /// Same freeze as startPosition, and it also stops turning. Nothing in this class re-enables
    /// control afterwards.
    /// </summary>
    void offDrillController()
    {
        noAimController = true;
        Drill.GetComponent<Rigidbody>().isKinematic = true;
        AimObject.GetComponent<MeshRenderer>().enabled = false;
        noRotation = true;
    }

    public void offRotationAndSlowSpeed()
    {
        noRotation = true;
        thrust = 20000;
    }

    /// <summary>
    /// Radius tweens linearly over smalTime; height uses the default easing. Example: shrinking
    /// from 80 to 20 gives a change of 60, and 60 − 20 = 40 ≥ 30, so height takes 3 s. Growing from
    /// 20 to 80 gives 60 − 80 = −20, so it takes 0.5 s.
    /// </summary>
    void changeAreaRadiusCollider(float radius, float length)
    {
        angularDragWhenChangeTunnel = drillRigidbody.angularDrag;
        float radiusChange = Mathf.Abs(radius - CapsuleColliderObj.GetComponent<CapsuleCollider>().radius);
        float heightTime = smalTime;
        if (radiusChange - radius >= 30)
        {
            heightTime = smalTimeHeight;
        }
        GoTweenConfig goTweenRadius = new GoTweenConfig().floatProp("radius", radius, false);
        goTweenRadius.easeType = GoEaseType.Linear;
        Go.to(CapsuleColliderObj.GetComponent<CapsuleCollider>(), smalTime, goTweenRadius);

        GoTweenConfig goTweenHeight = new GoTweenConfig().floatProp("height", length, false);
        Go.to(CapsuleColliderObj.GetComponent<CapsuleCollider>(), heightTime, goTweenHeight);
     
    }

    void changeAreaCameraCollider(float radius)
    {
        CameraRadius = radius;
    }

    /// <summary>
    /// Health is clamped at 0 and reported as a fraction. notDead makes only the first drop to zero
    /// call Death.
    /// </summary>
    void getHit(float damage)
    {
        Health -= damage;
        Health = Mathf.Max(Health, 0);
        mainFlowController.healthPercent(Health / maxHealth);
        if (notDead && Health == 0)
            Death();
        CheckDrillHealthState();
    }

    void CheckDrillHealthState()
    {
        // With maxHealth 100 the threshold is 30. Entering it swaps the particles, lowers angular
        // drag to 1, switches the engine sound and shows a warning once.
        if (Health < maxHealth * 0.3f)
        {
            if (!lowHealth)
            {
                particlesWhite.gameObject.SetActive(false);
                particlesBlack.gameObject.SetActive(true);
                drillRigidbody.angularDrag = 1;
                mainFlowController.drillController.CahngeSoundToBadEngine();
                lowHealth = true;
                mainFlowController.centerTextNotification(new List<string>() { "Low Health" }, 1);
                mainFlowController.criticalDamageNotification(true);
            }
        }
        else
        {
            if (lowHealth)
            {
                drillRigidbody.angularDrag = normalAngularDrag;
                mainFlowController.drillController.CahngeSoundToNormalEngine();
                particlesWhite.gameObject.SetActive(true);
                particlesBlack.gameObject.SetActive(false);
                mainFlowController.criticalDamageNotification(false);
            }
            // Cleared on every call above the threshold; the restore steps only run on the
            // transition.
            lowHealth = false;
        }
    }


    /// <summary>
    /// Replaces the DeathWindow reference, so Init must already have hidden the original window.
    /// FreeMode adds the max-depth line in the death sequence.
    /// </summary>
    public void SetFreeMode()
    {
        DeathWindow = DeathWindowInFreeMode;
        FreeMode = true;
    }

    /// <summary>
    /// Holds the current travel direction for turning and slows the path and follower. It stops the
    /// fuel loop so fuel cannot trigger Death again; the end window follows a second later.
    /// </summary>
    void Death()
    {
        WeStopInTheTunnel();
        notDead = false;
        _ObjectFolower.objectThatIFolow.OffSpeed(2);
        _ObjectFolower.OffSpeed(2);
        mainFlowController.criticalDamageNotification(false);
        mainFlowController.landingNotification(false);
        StartCoroutine(waitSmallTimeForDeath());
        StopCoroutine(fuelControll);

        playerEngine.Burst();


    }

    IEnumerator waitSmallTimeForDeath()
    {
        yield return new WaitForSeconds(1);
        if (_ObjectFolower != null)
        {
            _ObjectFolower.enabled = false;
        }
        landing.enabled = false;
        mainFlowController.stopShake();
        mainFlowController.mainPathController.mainObject.enabled = false;
        ShotAim.gameObject.SetActive(false);
        eyeObject.gameObject.SetActive(true);
        // The window is placed 30 units ahead of the camera rig, along its forward with
        // TieldObject's up.
        DeathWindow.transform.position = CameraParent.position + CameraParent.forward.normalized * 30;
        DeathWindow.gameObject.SetActive(true);

        DeathWindow.rotation = Quaternion.LookRotation(CameraParent.forward, TieldObject.up);
        DeathWindow.GetComponent<EndWindowParametrs>().SetParametrs(this);

        if (FreeMode)
        {
            DeathWindow.GetComponent<EndWindowParametrs>().MaxDepth((int)_ObjectFolower.objectThatIFolow.PositionInPath, DataSave.GetMaxDistance());
        }

        MyMath.HidePanel(mainFlowController.NoteController.transform, 0.5f);
        MyMath.ShowPanel(DeathWindow.transform, 0.5f);
        // Both level openers get the current level, so either can reload it from the end window.
        lOpen.levelname = Application.loadedLevelName;
        lOpen.LevelId = MainFlowController.LevelNumber;

        lOpenFreeMode.levelname = Application.loadedLevelName;
        lOpenFreeMode.LevelId = MainFlowController.LevelNumber;

        mainFlowController.offNotifications();
        // Collected nuts become saved money only here.
        DataSave.AddMoney(Nuts);
        thrust = 10000;
        tield.enabled = false;
        mainFlowController.death();

        if (MusicByType.currentMusicByType != null)
            MusicByType.currentMusicByType.Play(MusicByType.musicTypes.fail);

        mainFlowController.OffMainMusic();


    }

    /// <summary>
    /// Clamped to the maximum. Healing above 30% ends the low-health state.
    /// </summary>
    void getHealth(float health)
    {
        Health += health;
        Health = Mathf.Min(Health, maxHealth);
        mainFlowController.healthPercent(Health / maxHealth);
        CheckDrillHealthState();
    }

    /// <summary>
    /// Clamped to maxFuel. The fuel bar updates on the next FuelControll tick.
    /// </summary>
    void getFuel(float fuel)
    {
        Fuel += fuel;
        Fuel = Mathf.Min(maxFuel, Fuel);
    }

    void getNuts(float nuts)
    {
        // Fractional amounts are truncated toward zero.
        Nuts += (int)nuts;
        mainFlowController.NutCount(Nuts);
    }

    /// <summary>
    /// Signed change: negative values spend rockets. The cursor material shows whether any remain.
    /// </summary>
    void getRocket(float rocket)
    {
        Rocket += rocket;
        mainFlowController.RocketCount((int)Rocket);
        if (Rocket <= 0)
        {
            ShotAim.GetComponent<MeshRenderer>().material = CursorNoRocket;
        }
        else
        {
            ShotAim.GetComponent<MeshRenderer>().material = CursorCanFire;
        }
    }

    void OnDestroy()
    {
        // Guards against destruction before Init ran.
        if (mainFlowController != null)
        {
            mainFlowController.ChangeAreaColliderSize -=
            changeAreaRadiusCollider;

            mainFlowController.getHit -= getHit;
            mainFlowController.getHealth -= getHealth;
            mainFlowController.startParametrs -= startPosition;
            mainFlowController.startPlayLevel -= startPlay;
            mainFlowController.landDrill -= landDrill;
            mainFlowController.offDrillControllers -= offDrillController;
            mainFlowController.ChangeAreaCameraSize -= changeAreaCameraCollider;
            mainFlowController.stopInTunnel -= WeStopInTheTunnel;
            mainFlowController.startInTunnel -= WeStartInTheTunnel;
            mainFlowController.getFuel -= getFuel;
            mainFlowController.getNut -= getNuts;
            mainFlowController.getRocket -= getRocket;
        }
    }

    public GameObject CreateNewBullet()
    {
        // The pooled object is fetched by the weapon enum's name, "Simple". Its shot sound
        // restarts from the beginning, and it spawns at the drill's position.
        GameObject bullet = Singletone<ResourceManager>.Instance.GetFromPool<Weapons>(WeaponView.ToString());

        AudioSource audioShot = bullet.GetComponent<AudioSource>();
        if (audioShot != null)
        {
            audioShot.time = 0;
            audioShot.Play();
        }
        bullet.transform.position = Drill.position;
        return bullet;

    }

}
