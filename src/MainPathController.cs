/*
 * Builds a path of tunnel segments while the game runs, from an ordered list of tunnel sets, moves
 * a tracked object along it, and reports progress and settings changes to a flow controller. Init
 * parks pooled prefabs and places the first segment. It then starts a coroutine that, every
 * cycleTime seconds, appends a segment ahead of the object and disables one behind it. Each new
 * segment takes its direction from the previous one, plus random pitch, yaw and roll, and is
 * joined to it by a connector piece and filled with evenly spaced obstacles.
 * ChangeMainObjectPosition advances the object and hops it onto the next segment's start when it
 * crosses one, applying that set's speed, fog and sizes. A cycle set repeats until ExitTunnelCycle
 * is called, and distance covered inside it lengthens AllPathDistance but not the loop-free
 * progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Evtebex.Utils;

/// <summary>
/// Lets Update run in the editor, so the inspector totals are recomputed while the sets are edited.
/// </summary>
[ExecuteInEditMode]
public class MainPathController : MonoBehaviour
{
    private MainFlowController mainFlowController;

    /// <summary>
    /// Sum of all set lengths. In play mode it also grows by every distance travelled inside a
    /// cycle tunnel.
    /// </summary>
    [ShowOnlyAttribute]
    public float  AllPathDistance;
    /// <summary>
    /// Copy of the total taken at the end of Init, before any looping. It is the denominator of the
    /// progress percentage.
    /// </summary>
    [ShowOnlyAttribute]
    public float AllPathDistanceWithOutLoops;
    /// <summary>
    /// Sum over the sets of each set's length divided by its speed.
    /// </summary>
    [ShowOnlyAttribute]
    public float AllAroundTime;
    /// <summary>
    /// While true, CreatePart leaves the set and part indices unchanged, so the same cycle set is
    /// built again and again.
    /// </summary>
    private bool iAmMakingCycle=false;
    /// <summary>
    /// Request flag raised by ExitTunnelCycle. The next CreatePart reads it, clears it and ends the
    /// cycle.
    /// </summary>
    private bool MakingCycleFalse;
    public ObjectInPath mainObject;
    public Material skyMaterial;
    public List<TunnelSet> AllTunnelSets;
    public string NextScene;
    public string HomeScene;

    /// <summary>
    /// Largest random pitch and yaw, in degrees, given to a new segment. The first segment pitches
    /// down between 10 and this value.
    /// </summary>
    private float angleFromHorizontalToDown = 30f;
    private Vector3 pathStartPoint = new Vector3(0, 0, 0);
    /// <summary>
    /// A new segment is created while the newest segment's start coordinate lies closer than this
    /// to the object.
    /// </summary>
    private float distanceFromMainObjectToEnd = 300f;
    /// <summary>
    /// The oldest active segment is disabled once its start coordinate is farther than this from
    /// the object.
    /// </summary>
    private float distanceFromMainObjectToStart = 300f;
    private float cycleTime = 0.1f;
    private int currentTunnelSetId = 0;
    private int currentTunnelPartId = 0;

    private bool CanCreate = true;
    /// <summary>
    /// Set once the last part of the last set has been placed. After that, CreatePart does nothing.
    /// </summary>
    private bool StopCreateTunnel = false;
    /// <summary>
    /// Fraction of a tunnel's length that obstacles are spread over, centred on the tunnel's
    /// position. At 0.9 they span from -0.45 to +0.45 of TunnelLength.
    /// </summary>
    private float maxObjectRange = 0.9f;

    /// <summary>
    /// Every tunnel placed, in path order. Disabled tunnels stay in the list so that indices such
    /// as mainObject.currentTunelId and lastNoutNullId stay valid. The list is null until the first
    /// CreatePart.
    /// </summary>
    [System.NonSerialized]
    public List<Tunnel> allExistedTunels = null;
    private bool ifInited = false;

    /// <summary>
    /// Index of the oldest tunnel still active. checkToDeletePart raises it by at most one per
    /// pass.
    /// </summary>
    private int lastNoutNullId = 0;

    /// <summary>
    /// Toggled on each angled segment, so segments of an unchanged type alternate between keeping
    /// their pitch and getting a yaw.
    /// </summary>
    private bool noRotation = false;

    /// <summary>
    /// Scratch list rebuilt by each CreateObjectsInLastTunnel call.
    /// </summary>
    private List<obstacleWithCount> obstaclesInTunnelPart;


    /// <summary>
    /// The order matters here: pools are filled first, then StartParametrs creates the first
    /// segment so the list exists before the coroutine reads it, and the path length is computed
    /// before it is copied into the loop-free total.
    /// </summary>
    public void Init(MainFlowController _mainFlowController)
    {
        this.mainFlowController = _mainFlowController;

        LoadAllTunnelsAndObjectsAtStart();

        mainObject.Init(mainFlowController);
        mainObject.mainPathController = this;

        // allExistedTunels is still null at this point, so the call inside creates the first
        // segment, and the player points are then read from it.
        StartParametrs();
        ifInited = true;
        StartCoroutine(newLevelNotification());
        StartCoroutine(CheckTunelsCycle());
        mainFlowController.startPlayLevel += startGameAndCanCreate;
        mainFlowController.offTunnelCycle += ExitTunnelCycle;
        // This coroutine waits 0.2 s, so it divides by the AllPathDistance that
        // CalculatePathDistances sets a few lines below.
        StartCoroutine(checkImportantObject());
        CalculatePathDistances();
        // The copy is taken now, before any cycle tunnel can grow AllPathDistance.
        this.AllPathDistanceWithOutLoops = this.AllPathDistance;
    }

    /// <summary>
    /// Reports each short or boss set's start as a fraction of the whole path. For example, a set
    /// starting at 300 on a 1200 path gives 0.25. A set that is both short and a boss gets both
    /// icons.
    /// </summary>
    IEnumerator checkImportantObject()
    {
        yield return new WaitForSeconds(0.2f);
        foreach(TunnelSet _set in AllTunnelSets)
        {
            var pos = _set.GetStart() / this.AllPathDistance;
            if (_set.type == Tunnels.shortTunnel)
            {
                mainFlowController.importantICO(pos, PathHud.PathICO.smallTunnelICO);
            }
            if (_set.boss)
            {
                mainFlowController.importantICO(pos, PathHud.PathICO.bossICO);
            }
        }
    }

    /// <summary>
    /// For each set, takes three tunnel instances and one instance of each obstacle from the pool,
    /// moves them far away and deactivates them. Each FreeMode entry also calls FreeMode on the
    /// flow controller, once per entry.
    /// </summary>
    public void LoadAllTunnelsAndObjectsAtStart()
    {
        foreach(TunnelSet _set in AllTunnelSets)
        {
            List<GameObject> allFromPool = new List<GameObject>();
            for (int i = 0; i < 3; i++)
            {
                var obj = ResourceManager.Instance.GetFromPool<Tunnels>(_set.type.ToString() + "_" + _set.setting.ToString());
                obj.transform.position = new Vector3(-10000, -10000, -10000);
                allFromPool.Add(obj);
            }
            for (int i = 0; i < 3; i++)
            {
                allFromPool[i].SetActive(false);
            }
            foreach(ObstacleToCreate _set1 in _set.obstacles)
            {  
                var obj = ResourceManager.Instance.GetFromPool<ObstacleToCreate.Obstacles>((_set1.obstacle).ToString());
                obj.transform.position = new Vector3(-10000, -10000, -10000);
                obj.SetActive(false);
                if (_set1.obstacle == ObstacleToCreate.Obstacles.FreeMode)
                {
                    mainFlowController.FreeMode();
                }
            }
        }
    }

    /// <summary>
    /// Newest tunnel. It requires allExistedTunels to be non-null and non-empty.
    /// </summary>
    Tunnel lastTunnel
    {
        get { return allExistedTunels[allExistedTunels.Count - 1]; }
    }

    IEnumerator newLevelNotification()
    {
        yield return new WaitForSeconds(1f);
    }

    void StartParametrs()
    {
        if (skyMaterial != null)
        {
            RenderSettings.skybox = skyMaterial;
        }
        if (AllTunnelSets != null && AllTunnelSets.Count > 0)
        {
            mainFlowController.changeFog(AllTunnelSets[0].FogColor, AllTunnelSets[0].fogStart, AllTunnelSets[0].fogEnd);
        }
        // Creates the first segment, so the lastTunnel reads that follow have an entry to use.
        checkToCreatePart();
        if (lastTunnel != null && lastTunnel.playerDrillPoint != null && lastTunnel.playerPoint != null)
        {
            mainFlowController.startParametrs(
                                            lastTunnel.playerPoint,
                                            lastTunnel.playerDrillPoint,
                                            lastTunnel.mySet.speed
                                            );
        }
    }

    void Update()
    {
        EditModeUpdate();
    }

    public void ExitTunnelCycle()
    {
        MakingCycleFalse = true;
    }

    /// <summary>
    /// Restarts itself at the end instead of looping, so it runs every cycleTime seconds for as
    /// long as the behaviour keeps running. Each pass adds at most one segment and disables at most
    /// one.
    /// </summary>
    IEnumerator CheckTunelsCycle()
    {
        yield return new WaitForSeconds(cycleTime);
        if (mainFlowController != null && mainObject != null)
        {
            this.checkToCreatePart();
            this.checkToDeletePart();
            // Loop-free progress as a fraction. For example, 450 out of 1500 gives 0.3.
            mainFlowController.pathCompletePercent(mainObject.PositionInPathWithOutLoops / this.AllPathDistanceWithOutLoops);
        }
        StartCoroutine(CheckTunelsCycle());
    }

    /// <summary>
    /// Compares against the newest tunnel's start coordinate, not its end. For example, with the
    /// object at 100 and the newest start at 350, the gap is 250, which is under 300, so a part is
    /// created. A null list always creates one.
    /// </summary>
    void checkToCreatePart()
    {
        if (this.allExistedTunels != null)
        {
            if (this.distanceFromMainObjectToEnd > Mathf.Abs(this.mainObject.PositionInPath - this.allExistedTunels[this.allExistedTunels.Count - 1].startPointCoordinate))
            {
                this.CreatePart();
            }
        }else
        {
            this.CreatePart();
        }
    }

    /// <summary>
    /// For example, with the object at 420 and the oldest active start at 100, the gap is 320,
    /// which is over 300, so that tunnel and its connector are disabled and the index moves on.
    /// </summary>
    void checkToDeletePart()
    {
        if (this.allExistedTunels != null)
        {
            if (this.distanceFromMainObjectToStart < Mathf.Abs(this.mainObject.PositionInPath - this.allExistedTunels[this.lastNoutNullId].startPointCoordinate))
            {
                // Obstacles are unparented before the tunnel is switched off, so bombs can stay
                // active on their own. The other obstacles are disabled directly.
                AllObstaclesExitFromParent(this.allExistedTunels[this.lastNoutNullId]);
                if (this.allExistedTunels[this.lastNoutNullId].betweenTunnels != null)
                {
                    allExistedTunels[this.lastNoutNullId].betweenTunnels.SetActive(false);
                }
                this.allExistedTunels[this.lastNoutNullId].gameObject.SetActive(false);                             
                this.lastNoutNullId++;
            }
        }
    }

    /// <summary>
    /// Handles only direct children tagged obstacle. Bombs are not deactivated; instead their
    /// visibleFalse flag is set.
    /// </summary>
    void AllObstaclesExitFromParent(Tunnel tunel)
    {
        foreach (Transform child in tunel.GetComponentsInChildren<Transform>())
        {
            if (child.tag == "obstacle")
            {
                if (child.parent == tunel.transform)
                {
                    child.parent = null;
                    if (!child.GetComponent<SimpleBomb>())
                    {
                        child.gameObject.SetActive(false);
                    }
                    else
                    {
                        child.GetComponent<SimpleBomb>().visibleFalse = true;
                    }                    
                }
            }
        }
    }


    /// <summary>
    /// Builds one segment from the current set: it aims it, attaches it to the previous end, adds
    /// obstacles and a connector, appends it, and then advances the set and part indices unless a
    /// cycle is running.
    /// </summary>
    void  CreatePart()
    {
        if (!StopCreateTunnel)
        {

            // The pool key joins the type and setting names with an underscore, for example
            // shortTunnel_pipes.
            GameObject returnGameObj = ResourceManager.Instance.GetFromPool<Tunnels>(AllTunnelSets[currentTunnelSetId].type.ToString() + "_" + AllTunnelSets[currentTunnelSetId].setting.ToString());
            Tunnel returnTunel = returnGameObj.GetComponent<Tunnel>();
            // If the pooled object has no Tunnel component, nothing is added and the indices do
            // not advance.
            if (returnTunel != null)
            {
                //Если только собираемся делать цикл - отмечаем это
                if (AllTunnelSets[currentTunnelSetId].cycleTunnel)
                {
                    iAmMakingCycle = true;
                }
                //Если закончили делать цикл - отмечаем это
                if (MakingCycleFalse)
                {
                    iAmMakingCycle = false;
                    MakingCycleFalse = false;
                }
                // Records the set's own index on the set, then links the tunnel to the set it was
                // built from.
                AllTunnelSets[currentTunnelSetId].setId = currentTunnelSetId;
                returnTunel.mySet = AllTunnelSets[currentTunnelSetId];

                // Only the very first part of the path goes here. It pitches down between 10 and
                // angleFromHorizontalToDown degrees, starts at pathStartPoint and takes coordinate
                // 0.
                if (currentTunnelSetId == 0 && currentTunnelPartId == 0)
                {
                    returnTunel.transform.forward = Quaternion.Euler(UnityEngine.Random.Range(10, angleFromHorizontalToDown), 0, 0) * Vector3.forward;
                    returnTunel.SetTunelByStartPoint(pathStartPoint);
                    returnTunel.startPointCoordinate = 0;

                }
                else
                {
                    if (!returnTunel.mySet.NoAngles)
                    {
                        float angle = UnityEngine.Random.Range(-angleFromHorizontalToDown, angleFromHorizontalToDown);

                        // Starts from the previous tunnel's direction, then picks a random pitch
                        // within plus or minus angleFromHorizontalToDown.
                        returnTunel.transform.forward = this.allExistedTunels[this.allExistedTunels.Count - 1].transform.forward;
                        Vector3 newForward = Quaternion.Euler(angle, 0, 0) * returnTunel.transform.forward;
                        // If the candidate direction would be within 100 degrees of straight up,
                        // or more than 160 degrees from it, half the angle is applied in the
                        // opposite direction. Otherwise the full angle is used. For example, an
                        // angle of 20 whose candidate lies 95 degrees from up gives a turn of -10.
                        if (Vector3.Angle(Vector3.up, newForward) < 100 || Vector3.Angle(Vector3.up, newForward) > 160)
                        {
                            returnTunel.transform.Rotate(Vector3.right, -angle * 0.5f);
                        }
                        else
                        {
                            returnTunel.transform.Rotate(Vector3.right, angle);
                        }

                        bool notChanged = returnTunel.mySet.type == this.allExistedTunels[this.allExistedTunels.Count - 1].mySet.type;
                        // With noRotation false before the toggle, a same-type tunnel keeps its
                        // pitch and gets no yaw. With noRotation true, the pitch is dropped and a
                        // yaw is added instead. On a type change, the tunnel simply continues in
                        // the previous direction.
                        if (!notChanged || this.noRotation)
                        {
                            returnTunel.transform.forward = this.allExistedTunels[this.allExistedTunels.Count - 1].transform.forward;
                        }
                        this.noRotation = !this.noRotation;
                        if (notChanged && !noRotation)
                        {
                            float angleWay = UnityEngine.Random.Range(-angleFromHorizontalToDown, angleFromHorizontalToDown);
                            // The yaw turns about the tunnel's own up axis through its start
                            // point, so the attachment point does not move.
                            returnTunel.transform.RotateAround(returnTunel.startPoint, returnTunel.transform.up, angleWay);
                        }
                    }
                    else
                    {
                        // With NoAngles set, the previous tunnel's full rotation, roll included,
                        // is copied.
                        if (this.allExistedTunels.Count > 0)
                        {
                            returnTunel.transform.rotation = this.allExistedTunels[this.allExistedTunels.Count - 1].transform.rotation;
                        }
                    }
                    // The previous tunnel supplies the point where this tunnel attaches, computed
                    // for this tunnel's orientation.
                    Vector3 newPoint = this.allExistedTunels[this.allExistedTunels.Count - 1].CalculateTunelEndPoint(returnTunel);

                    // Random roll about the tunnel's own forward axis. It leaves the direction
                    // unchanged and varies the cross-section's orientation.
                    returnTunel.transform.RotateAround(returnTunel.transform.forward, UnityEngine.Random.value * 360f);

                    returnTunel.SetTunelByStartPoint(newPoint);
                    returnTunel.SetStartPointCoordinate(this.allExistedTunels[this.allExistedTunels.Count - 1]);

                    // Non-boss sets always get obstacles. A boss tunnel gets them only when the
                    // tunnel before it is not a boss tunnel, which in a run of boss tunnels means
                    // only the first.
                    if (!AllTunnelSets[currentTunnelSetId].boss)
                    {
                        CreateObjectsInLastTunnel(returnTunel);
                    }
                    else if (!this.allExistedTunels[this.allExistedTunels.Count - 1].mySet.boss)
                    {
                        CreateObjectsInLastTunnel(returnTunel);
                    }

                    // Created after placement, because the connector is positioned at the new
                    // tunnel's start point.
                    CreateBetweenTunnels(this.allExistedTunels[this.allExistedTunels.Count - 1], returnTunel);
                }
                // The list is created here on the first part. The first part's setup above never
                // reads it.
                if (this.allExistedTunels == null)
                {
                    this.allExistedTunels = new List<Tunnel>();
                }
                this.allExistedTunels.Add(returnTunel);
                // On the call that consumes MakingCycleFalse, iAmMakingCycle is false unless this
                // set is itself a cycle set, so the indices move past the cycle set.
                if (!iAmMakingCycle)
                {
                        NewCurrentTunnelIds();
                }
            }     
        }
    }

    /// <summary>
    /// Returns the set that the next segment will be built from, which lies ahead of the object,
    /// not the set the object is in.
    /// </summary>
    public TunnelSet returnCurrentSet()
    {
        return this.AllTunnelSets[currentTunnelSetId];
    }

    /// <summary>
    /// Places a connector at the new tunnel's start, facing back toward the previous start, and
    /// stores it on the new tunnel so checkToDeletePart disables it with that tunnel. The pool key
    /// uses the previous tunnel's setting.
    /// </summary>
    void CreateBetweenTunnels(Tunnel tunnelFirst, Tunnel tunnelNext)
    {
        var betweenPiece = ResourceManager.Instance.GetFromPool<TunnelHelps>(TunnelHelps.betweenTunnels.ToString() + "_" + tunnelFirst.mySet.setting.ToString());
        betweenPiece.transform.position = tunnelNext.startPoint;
        // The negated midpoint of the reversed old direction and the new direction equals half of
        // old minus new, which points to the outside of the bend.
        Vector3 up = -Vector3.Lerp(-tunnelFirst.transform.forward, tunnelNext.transform.forward, 0.5f);
        betweenPiece.transform.rotation = Quaternion.LookRotation((tunnelFirst.startPoint - tunnelNext.startPoint).normalized, up);
        tunnelNext.betweenTunnels = betweenPiece;        
    }

    /// <summary>
    /// Moves to the next part, or to the next set after the last part. For example, with count 3,
    /// parts 0, 1 and 2 are built before the set changes. After the last part of the last set,
    /// creation stops.
    /// </summary>
    void NewCurrentTunnelIds()
    {
        if (currentTunnelPartId >= AllTunnelSets[currentTunnelSetId].count - 1)
        {
            currentTunnelPartId = 0;
            if (currentTunnelSetId < AllTunnelSets.Count - 1)
            {
                currentTunnelSetId++;
            }
            else
            {
                StopCreateTunnel = true;
            }
        }
        else
        {
            currentTunnelPartId++;
        }
    }

    /// <summary>
    /// Handler for startPlayLevel, subscribed in Init and removed in OnDestroy.
    /// </summary>
    void startGameAndCanCreate()
    {
        this.CanCreate = false;
    }

    /// <summary>
    /// Draws a count for each obstacle entry, then hands out evenly spaced slots, one per round to
    /// each entry that still has objects left. For example, counts 2 and 1 give a total of 3 and a
    /// step of 0.3, so the slots are 0.15 for A, 0.45 for B and 0.75 for A.
    /// </summary>
    void CreateObjectsInLastTunnel(Tunnel tunnel)
    {
        var objectNotNullCount = 0;
        this.obstaclesInTunnelPart = new List<obstacleWithCount>();
        var maxCount = 0;
        foreach(var obstacle in tunnel.mySet.obstacles)
        {
            // The float draw is truncated. With min 1 and max 3, this gives 1, 2 or 3, and 4 only
            // if the draw lands exactly on the upper bound.
            var obstacleCount = (int) UnityEngine.Random.Range(obstacle.minObjectsInTunnel, obstacle.maxObjectsInTunnel + 1);
            objectNotNullCount += obstacleCount;
            if(maxCount < obstacleCount)
            {
                maxCount = obstacleCount;
            }
            var newObject = new obstacleWithCount();
            newObject.count = obstacleCount;
            newObject.obstacle = obstacle;
            this.obstaclesInTunnelPart.Add(newObject);
        }
        // Slot width. Each slot's centre, (counter + 0.5) × step, lies within 0 and
        // maxObjectRange.
        float step = maxObjectRange / objectNotNullCount;
        int counter = 0;
        for (int i = 0; i < maxCount;i++)
        {
            for(int j = 0; j < this.obstaclesInTunnelPart.Count; j++)
            {
                if (this.obstaclesInTunnelPart[j].count > 0)
                {
                    if (this.obstaclesInTunnelPart[j].count > i)
                    {
                        var position = (counter + 0.5f) * step;
                        if (position > maxObjectRange)
                        {
                            position -= maxObjectRange;
                        }
                        makeObject(this.obstaclesInTunnelPart[j].obstacle, position, tunnel);
                        counter++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Parents the object to the tunnel and puts it on the tunnel's axis at the slot position,
    /// adjusts it by positional type, and then initialises its components.
    /// </summary>
    void makeObject(ObstacleToCreate obstacleObj, float position, Tunnel tunnel)
    {
        GameObject obj = ResourceManager.Instance.GetFromPool<ObstacleToCreate.Obstacles>(obstacleObj.obstacle.ToString());
        obj.transform.parent = tunnel.transform;
        putIntheCenterPointAtLastTunelPart(obj, position, tunnel);
        // The rewrite is stored on the set's own entry, so later tunnels built from that entry
        // also use Wall_Up.
        if ((tunnel.mySet.type == Tunnels.longTunnel) && (obstacleObj.positionType == ObstacleToCreate.PositionalType.Wall_UpCenter))
        {
            obstacleObj.positionType = ObstacleToCreate.PositionalType.Wall_Up;
        }
        switch (obstacleObj.positionType)
        {
            case (ObstacleToCreate.PositionalType.TubeRotation):
                tubeRotation(obj, tunnel);
                break;
            case (ObstacleToCreate.PositionalType.TubeRotationAtStart):
                putIntheCenterPointAtLastTunelPart(obj, 0f, tunnel);
                tubeRotation(obj, tunnel);
                break;
            case (ObstacleToCreate.PositionalType.Random):
                // Bonuses stay within half of the radius or half-extents. Other random objects may
                // go out to 0.9.
                if ((obstacleObj.obstacle == ObstacleToCreate.Obstacles.BonusFuel)||(obstacleObj.obstacle == ObstacleToCreate.Obstacles.BonusGaika) || (obstacleObj.obstacle == ObstacleToCreate.Obstacles.BonusRepair) || (obstacleObj.obstacle == ObstacleToCreate.Obstacles.BonusRocket))
                {
                    putIntheRandomPointAtLastTunelPart(obj, tunnel, 0.5f);

                }else
                {
                    putIntheRandomPointAtLastTunelPart(obj, tunnel, 0.9f);
                }
                    randomYRotation(obj, tunnel);
                break;
            case (ObstacleToCreate.PositionalType.Sign):
                // Puts the sign on a wall, then uses the wall normal it returns as the up vector
                // for facing.
                Vector3 up = putIntheRandomWallPointAtLastTunelPart(obj, tunnel);
                signRotation(obj, up, tunnel);
                break;
            case (ObstacleToCreate.PositionalType.Wall_UpCenter):
                putIntheRandomWallPointAtLastTunelPart(obj, tunnel);
                objectUpAtCenter(obj, tunnel);
                break;
            case (ObstacleToCreate.PositionalType.Wall_Up):
                putIntheRandomWallPointAtLastTunelPart(obj, tunnel);
                break;
            case (ObstacleToCreate.PositionalType.CenterEndObjectUpisForward):
                putIntheCenterPointAtTheEndAndMakeUpForward(obj, tunnel);
                break;

        }
        if (obj.GetComponent<SimpleBomb>())
        {
            obj.GetComponent<SimpleBomb>().Init(this.mainFlowController);
        }
        if (obj.GetComponent<Bonus>())
        {
            if (obstacleObj.exitFromCycle)
            {
                obj.GetComponent<Bonus>().exitFromCycle = true;
            }
            obj.GetComponent<Bonus>().Init(this.mainFlowController);
        }
        // Only objects with a Rigidbody get an initial push.
        if (obj.GetComponent<Rigidbody>())
        {
            AddmotionToDynamic(obj, tunnel);
        }
    }

    /// <summary>
    /// Offsets the object within the tunnel's cross-section plane. In a round tunnel, x lies within
    /// plus or minus coef × radius and the other axis within coef × sqrt(r² − x²). For example,
    /// with r = 10, coef = 0.5 and x = 3, the other axis lies within about ±4.77. A square tunnel
    /// uses its half-extents scaled by coef.
    /// </summary>
    void putIntheRandomPointAtLastTunelPart(GameObject obj, Tunnel tunnel, float coef = 0.9f)
    {
        float radius = tunnel.DrillAreaRadius;
        if (!tunnel.ObjectCreateRadiusSquare)
        {
            float x = UnityEngine.Random.Range(radius * coef, -radius * coef);
            float y  = UnityEngine.Mathf.Sqrt(radius*radius - x*x) * coef;
            float z = UnityEngine.Random.Range(-y, y);
            obj.transform.position += x * tunnel.transform.right + z * tunnel.transform.up;
        }
        else
        {
            float x = UnityEngine.Random.Range(-tunnel.SquareCreateHalfLength * coef, tunnel.SquareCreateHalfLength * coef);
            float y = UnityEngine.Random.Range(-tunnel.SquareCreateHalfHight * coef, tunnel.SquareCreateHalfHight * coef);
            
            obj.transform.position += x * tunnel.transform.right + y * tunnel.transform.up;

        }
    }

    /// <summary>
    /// Maps position from 0 to maxObjectRange onto -0.45 to +0.45 of TunnelLength along forward,
    /// relative to the tunnel's position. Position 0 gives the -0.45 end.
    /// </summary>
    void putIntheCenterPointAtLastTunelPart(GameObject obj, float position, Tunnel tunnel)
    {
        obj.transform.position = tunnel.transform.position + tunnel.transform.forward * (position - this.maxObjectRange/2f) * tunnel.TunnelLength;
    }

    /// <summary>
    /// Puts the object at the +0.45 end of the tunnel's axis, with its up pointing against the
    /// tunnel's forward.
    /// </summary>
    void putIntheCenterPointAtTheEndAndMakeUpForward(GameObject obj, Tunnel tunnel)
    {
        obj.transform.position = tunnel.transform.position + tunnel.transform.forward * (this.maxObjectRange / 2f) * tunnel.TunnelLength;
        obj.transform.up = -tunnel.transform.forward;
    }

    void putIntheRandomCenterPointAtLastTunelPart(GameObject obj)
    {
        obj.transform.position = lastTunnel.transform.position + lastTunnel.transform.forward * UnityEngine.Random.Range(-lastTunnel.TunnelLength, lastTunnel.TunnelLength) * 0.45f;
    }

    /// <summary>
    /// Casts a ray from the object in a random direction between an up/down axis and a left/right
    /// axis, and moves the object to the nearest wall-tagged hit, with its up along the surface
    /// normal. If no wall is hit within 350 units, the position stays and the returned normal is
    /// zero.
    /// </summary>
    Vector3 putIntheRandomWallPointAtLastTunelPart(GameObject obj, Tunnel tunnel)
    {
        //сделали случайный вектор(4 стороны-4 варианта)
        Vector3 UpDown = tunnel.transform.up * Mathf.Sign(UnityEngine.Random.value - 0.5f);
        if(UpDown == Vector3.zero)
        {
            UpDown = tunnel.transform.up;
        }
        Vector3 RightLeft = tunnel.transform.right * Mathf.Sign(UnityEngine.Random.value - 0.5f);
        if (RightLeft == Vector3.zero)
        {
            RightLeft = tunnel.transform.right;
        }

        // The weight runs from 0.1 to 1, so the direction always leans at least slightly toward
        // the left/right axis.
        Vector3 vectorUp = Vector3.Lerp(UpDown, RightLeft, UnityEngine.Random.value * 0.9f + 0.1f);
        
        
        //посылаем из позиции объекта луч в этом направлении
        Ray ray = new Ray(obj.transform.position, vectorUp);
        // RaycastAll returns hits in no guaranteed order, so the nearest wall hit is found by the
        // loop below.
        RaycastHit[] hits = Physics.RaycastAll(ray, 350);
        float minMagnitude = 350;
        Vector3 wallPoint = obj.transform.position;
        Vector3 wallNormal = Vector3.zero;
        foreach (RaycastHit hit in hits)
        {
            if (hit.transform.tag == "wall"&& minMagnitude > Vector3.Distance(hit.point, obj.transform.position))
            {
                wallPoint = hit.point;
                minMagnitude = Vector3.Distance(hit.point, obj.transform.position);
                wallNormal = hit.normal;
            }
        }
        //точка пересечения со сторонами будет точкой в которую мы помещаем объект
        obj.transform.position = wallPoint;
        obj.transform.up = wallNormal;
        return wallNormal;
    }

    /// <summary>
    /// Projects the object onto the tunnel's axis line, which passes through the position and a
    /// point 5 units along forward, and turns its up toward that axis.
    /// </summary>
    void objectUpAtCenter(GameObject obj, Tunnel tunnel)
    {
        Vector3 pipeCenter = MyMath.ProjPointInline(
            tunnel.transform.position,
            tunnel.transform.position + 5 * tunnel.transform.forward,
            obj.transform.position
        );
        obj.transform.up = (pipeCenter - obj.transform.position).normalized;
    }

    /// <summary>
    /// Aligns the object with the tunnel and then spins it to a random heading about its own up
    /// axis.
    /// </summary>
    void randomYRotation(GameObject obj, Tunnel tunnel)
    {
        obj.transform.forward = tunnel.transform.forward;
        obj.transform.RotateAround(obj.transform.up, UnityEngine.Random.value * 360);
    }

    /// <summary>
    /// Aligns the object with the tunnel, gives it a random roll, and then pushes it 10 units along
    /// its rolled up vector flattened into the cross-section, so it lands on a ring of radius 10
    /// around its axis point.
    /// </summary>
    void tubeRotation(GameObject obj, Tunnel tunnel)
    {
        obj.transform.forward = tunnel.transform.forward;
        obj.transform.RotateAround(obj.transform.forward, UnityEngine.Random.value * 360);
        float minDist = 10f;
        obj.transform.position += Vector3.ProjectOnPlane(obj.transform.up, tunnel.transform.forward).normalized * minDist;
    }

    /// <summary>
    /// Faces the sign away from a point half a tunnel length behind the tunnel's position, using
    /// the wall normal as its up.
    /// </summary>
    void signRotation(GameObject obj, Vector3 up, Tunnel tunnel)
    {
        Vector3 center = tunnel.transform.position - tunnel.transform.forward * tunnel.TunnelLength * 0.5f;
        Vector3 fromCenter = obj.transform.position - center;
        Quaternion rotation = Quaternion.LookRotation(fromCenter, up);
        obj.transform.rotation = rotation;
    }

    /// <summary>
    /// Clears the body's existing motion, then pushes it against the tunnel's forward with a
    /// whole-number strength from 5 to 14, and spins it with random torque components from 0 to 90.
    /// Scaling by mass makes the resulting change in speed the same for any mass.
    /// </summary>
    void AddmotionToDynamic(GameObject obj, Tunnel lastTunnel)
    {
        Vector3 torque = new Vector3(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value ) * 90f;
        Vector3 force = -lastTunnel.transform.forward.normalized * UnityEngine.Random.Range(5, 15);
        Rigidbody body = obj.GetComponent<Rigidbody>();
        body.velocity = Vector3.zero;
        body.angularVelocity = Vector3.zero;

        if (body != null)
        {
            body.AddForce(force * body.mass * 300f);
            body.AddTorque(torque* body.mass* 50f);
        }
    }

    public void SetObjectStartPosition()
    {
        this.mainObject.transform.position = this.pathStartPoint;
    }
    
    /// <summary>
    /// For example, with the next tunnel starting at 500, the object at 490 and forDistance 15, the
    /// new value 505 reaches 500. The object then snaps to the next start, PositionInPath becomes
    /// 500 (the extra 5 is dropped), and currentTunelId increases. Otherwise the object moves
    /// straight along the current tunnel's forward.
    /// </summary>
    public void ChangeMainObjectPosition(float forDistance)
    {
        if (this.allExistedTunels != null)
        {
            var newPosInPath = forDistance + this.mainObject.PositionInPath;
            // Needs a next tunnel. Without one, control goes to the landing branch below.
            if (this.allExistedTunels.Count > mainObject.currentTunelId + 1)
            {
            //проверим, не заступили ли мы за другой тунель
                if (this.allExistedTunels[mainObject.currentTunelId + 1].startPointCoordinate <= newPosInPath)
                {
                    this.mainObject.transform.position = this.allExistedTunels[mainObject.currentTunelId + 1].startPoint;
                    if (!this.allExistedTunels[mainObject.currentTunelId + 1].mySet.cycleTunnel)
                    {
                        // Entering a non-cycle tunnel counts the full forDistance toward loop-free
                        // progress, even though PositionInPath snaps to the boundary.
                        this.mainObject.PositionInPathWithOutLoops += forDistance;
                    }
                    this.mainObject.PositionInPath = this.allExistedTunels[mainObject.currentTunelId + 1].startPointCoordinate;
                    // Parameters are applied on entering a tunnel whose set differs in type or
                    // name from the current one.
                    if ((allExistedTunels[this.mainObject.currentTunelId + 1].mySet.type != allExistedTunels[this.mainObject.currentTunelId].mySet.type)
                        ||
                        (allExistedTunels[this.mainObject.currentTunelId + 1].mySet.name != allExistedTunels[this.mainObject.currentTunelId].mySet.name))
                    {
                        ChangeParametrInSets(allExistedTunels[mainObject.currentTunelId + 1]);
                    }
                    // Cycle tunnels repeat with the same set, so parameters are applied again only
                    // when the cycle set's name differs from the last cycle entered, and only here
                    // when the change of set above has not applied them already.
                    if (allExistedTunels[this.mainObject.currentTunelId + 1].mySet.cycleTunnel)
                    {
                        if (lastTunnelNameifCycle != allExistedTunels[this.mainObject.currentTunelId + 1].mySet.name
                            && allExistedTunels[this.mainObject.currentTunelId + 1].mySet.type == allExistedTunels[this.mainObject.currentTunelId].mySet.type
                            && allExistedTunels[this.mainObject.currentTunelId + 1].mySet.name == allExistedTunels[this.mainObject.currentTunelId].mySet.name)
                        {
                            ChangeParametrInSets(allExistedTunels[this.mainObject.currentTunelId + 1]);
                        }
                        // Remembers the name of the last cycle set entered. The value is null
                        // until the first cycle tunnel.
                        lastTunnelNameifCycle = allExistedTunels[this.mainObject.currentTunelId + 1].mySet.name;
                    }
                    // Incremented last, because every line above reads the next tunnel as
                    // currentTunelId + 1.
                    this.mainObject.currentTunelId++;
                }
                else
                {
                    this.mainObject.transform.position += forDistance * allExistedTunels[this.mainObject.currentTunelId].transform.forward;

                    this.mainObject.dirrection = allExistedTunels[this.mainObject.currentTunelId].transform.forward;
                    // Progress without loops counts only outside cycle tunnels. The total length
                    // only grows while the current tunnel is a cycle tunnel, so looping stretches
                    // the bar's denominator.
                    if (!this.allExistedTunels[mainObject.currentTunelId].mySet.cycleTunnel)
                    {
                        this.mainObject.PositionInPathWithOutLoops += forDistance;
                    }
                    this.mainObject.PositionInPath += forDistance;
                    if (this.allExistedTunels[this.mainObject.currentTunelId].mySet.cycleTunnel)
                    {
                        this.AllPathDistance += forDistance;
                    }
                }
                
            }else
            {
                // Reached when the object is in the newest tunnel. With more than three tunnels
                // and a player point on the last one, the drill lands there and the moving object
                // is switched off.
                if (this.allExistedTunels.Count > 3 && lastTunnel.playerPoint != null)
                {
                    mainFlowController.landDrill(lastTunnel.playerPoint);
                    mainFlowController.shakePlayer(0,ShakeEffectController.ShakeType.Land);
                    mainObject.gameObject.SetActive(false);
                }
                
            }
        }
    }

    /// <summary>
    /// Pushes the tunnel's collider and camera sizes, its set's speed and fog, and a change shake
    /// to the flow controller. It then starts a stop, a cycle or a boss as the set's flags require;
    /// several can apply at once.
    /// </summary>
    public void ChangeParametrInSets(Tunnel current)
    {
        mainFlowController.ChangeAreaColliderSize(current.DrillAreaRadius, current.DrillAreaLength);
        mainFlowController.ChangeAreaCameraSize(current.CameraAreaRadius);
        mainFlowController.changeSpeed(current.mySet.speed);
        mainFlowController.changeFog(current.mySet.FogColor, current.mySet.fogStart, current.mySet.fogEnd);
        mainFlowController.shakePlayer(0, ShakeEffectController.ShakeType.TunelChange);
        if (current.mySet.stopInThisTunnel)
        {
            mainFlowController.stopInTunnel();
        }
        if (current.mySet.cycleTunnel)
        {
            mainFlowController.startCycleTunnel();
        }
        if (current.mySet.boss)
        {
            mainFlowController.startBoss();
        }
    }

    void EditModeUpdate()
    {
        // In play mode the lengths are computed once by Init, because cycle tunnels then grow
        // AllPathDistance.
        if (!Application.isPlaying)
        {
            CalculatePathDistances();
        }
    }

    /// <summary>
    /// Each set starts where the previous ones end; the totals sum every set's length and time.
    /// </summary>
    void CalculatePathDistances()
    {
        // Both totals are reset each call, since the editor recomputes them every frame.
        AllPathDistance = 0;
        AllAroundTime = 0;
        foreach (TunnelSet _set in AllTunnelSets)
        {
            // Each set starts where the earlier sets end. For example, lengths of 400 and 600 give
            // the second set a pathStart of 400 and a total of 1000.
            _set.CalculateDistanceAndTime(AllPathDistance);
            AllPathDistance += _set.pathDistance;
            AllAroundTime += _set.aroundTime;
        }
    }

    /// <summary>
    /// Removes the two handlers added in Init. If Init never ran, the controller is null and
    /// nothing is removed.
    /// </summary>
    void OnDestroy()
    {
        if (mainFlowController != null)
        {
            mainFlowController.startPlayLevel -= startGameAndCanCreate;
            mainFlowController.offTunnelCycle -= ExitTunnelCycle;
        }
    }

    /// <summary>
    /// Pairs an obstacle entry with the count drawn for it in one tunnel.
    /// </summary>
    struct obstacleWithCount
    {
        public ObstacleToCreate obstacle;
        public int count;
    }

    /// <summary>
    /// The member's name is used as the pool key prefix for connector pieces.
    /// </summary>
    private enum TunnelHelps
    {
        betweenTunnels

    }

    /// <summary>
    /// One obstacle entry of a set: what to spawn, how to place it, and the range its per-tunnel
    /// count is drawn from.
    /// </summary>
    [System.Serializable]
    public class ObstacleToCreate
    {
        /// <summary>
        /// Member names serve as pool keys through ToString. Unity stores enum fields by their
        /// numeric value, so inserting members in the middle shifts what saved entries refer to.
        /// </summary>
        public enum Obstacles
        {
            BonusRepair,
            Bomb,
            BombStatic,
            Stone_GrayStatic_10m,
            Stone_GrayStatic_20m,
            Stone_GrayDynamic_10m,
            Stone_GrayDynamic_20m,
            Stone_Lava1Dynamic_10m,
            Stone_Lava2Dynamic_10m,
            Stone_Lava1Dynamic_20m,
            Stone_Lava2Dynamic_20m,
            CrystalStatic_10m,
            CrystalStaticLR_10m,
            StolbStone,
            StolbMetall,
            StolbPipes,
            StolbPipesX2,
            Wheel,
            Wheel2,
            Hamer,
            Sow,
            Sign1,
            Sign2,
            Sign3,
            StoneAimObject,
            Worm,
            BonusGaika,
            BonusFuel,
            BonusRocket,
            BellyBrain,
            Acid,
            GolemBoss,
            RainDropBoss,
            WaterBomb,
            WormHamer,
            Volcano,
            StoneLava_8m,
            SignDino,
            Water,
            Lava,
            FreeMode
        }
        /// <summary>
        /// Chooses the placement branch in makeObject's switch.
        /// </summary>
        public enum PositionalType
        {
            Wall_UpCenter,
            Sign,
            TubeRotation,
            Random,
            Wall_Up,
            CenterEndObjectUpisForward,
            TubeRotationAtStart
        }
        public PositionalType positionType;
        public Obstacles obstacle;
        public float minObjectsInTunnel;
        public float maxObjectsInTunnel;
        /// <summary>
        /// Passed on to the Bonus component when the spawned object has one.
        /// </summary>
        public bool exitFromCycle;
    }

    [System.Serializable]
    public class TunnelSet
    {
        public string name;
        public Tunnels type;
        public TunnelSettings setting;
        public int count;
        public Color FogColor;
        public float fogStart = -20;
        public float fogEnd = 250;
        public float speed;
        public List<ObstacleToCreate> obstacles;
        public enum noteType
        {
            none, name, label,notification
        }
        /// <summary>
        /// The three values below are filled in by CalculateDistanceAndTime.
        /// </summary>
        [ShowOnlyAttribute]
        public float pathDistance;
        [ShowOnlyAttribute]
        public float pathStart;
        [ShowOnlyAttribute]
        public float aroundTime;
        public noteType NoteType;
        public string label;
        public NotificationController.notificationType notificationType;
        public float noteTime = 2f;
        public bool stopInThisTunnel;
        public bool cycleTunnel;
        public bool NoAngles;
        public bool boss;
        public int setId;

        /// <summary>
        /// Loads the tunnel prefab from Resources at Tunnels/type_setting. The set's length is that
        /// prefab's TunnelLength × count, and its time is the length divided by speed. For example,
        /// a length of 50, count 4 and speed 20 give 200 and 10 s.
        /// </summary>
        public void CalculateDistanceAndTime(float currentPosition)
        {
            string path = "Tunnels/" + type.ToString() + "_" + setting.ToString();
            GameObject first = (GameObject)Resources.Load(path);
            pathDistance = first.GetComponent<Tunnel>().TunnelLength * count;
            aroundTime = pathDistance / speed;
            pathStart = currentPosition;
        }

        public float GetStart()
        {
            return pathStart;
        }
    }
    /// <summary>
    /// Member names form the second half of the tunnel and connector keys.
    /// </summary>
    public enum TunnelSettings
    {
        pipes,
        stone,
        lava,
    }
    /// <summary>
    /// The explicit values pin the numbers that Unity stores for each member. The names form the
    /// first half of the tunnel keys.
    /// </summary>
    public enum Tunnels
    {
        shortTunnel = 0,
        mediumTunnel = 1,
        bigTunnel = 2,
        longTunnel = 3,

        startTunnel = 4,
        endTunnel = 5,
        endTunnel2 = 6,
        superBigTunnel = 7
    }

    /// <summary>
    /// Set only inside the cycle branch of ChangeMainObjectPosition.
    /// </summary>
    private string lastTunnelNameifCycle;
}
