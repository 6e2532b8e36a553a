/*
 * Runs the end-of-level landing. Init stores the scene transforms and sets the landing flag. From
 * then on, Update calls EndSceneMain every frame, which moves a follower point, the camera and the
 * drill toward the landing point at a speed shaped by the drillSpeed curve. Within distToLand it
 * turns on a push along the surface normal and turns the drill nose-down. Within minDistToCamera,
 * landWithTween waits two seconds and then tweens the drill onto the surface. Completing that
 * tween shows the end window, saves level and money, and fires win.
 */
using UnityEngine;
using System.Collections;

public class Landing : MonoBehaviour {

	private MainFlowController mainFlowController;
	public AnimationCurve drillSpeed;
	public Transform EndWindow;
	public LevelOpen lOpen;
	public Transform downCamera;
	public Transform tieldObject;
	public ConstantForce constantForce;

	/// <summary>
	/// Set by Init. While it is true, Update runs EndSceneMain every frame. Nothing in this class
	/// clears it.
	/// </summary>
	bool landing;
	Transform endPoint;
	Transform drill;
	Transform drillView;
	Transform objectFolower;
	Transform camera;
	Transform cameraLook;
	Transform CapsuleTransform;
	Transform UpObject;
	float startSpeed;
	public float constantForcePower;
	public Transform particlesLand;
	public Animator landAnimator;

	float distanceToPlayer;
	Vector3 proj;
	Vector3 newCamPoint;
	bool moveWithTween;
	bool nearlyStoped;
	bool cantland;
	bool canMove;
	bool notFirst;
	/// <summary>
	/// Distances in world units. Below 45 the camera stops following and the tween landing begins.
	/// Below 150 the landing force and nose-down turn start.
	/// </summary>
	float minDistToCamera = 45;
	float distToLand = 150;
	float landAngle = 50;
	string triggerLand = "Landing";


	public void Init(Transform _endPoint,Transform _drill, Transform _drillView, Transform _objectFolower, Transform _camera, Transform _cameraLook,float _startSpeed, MainFlowController _mainFlowController, Transform _CapsuleTransform)
	{
		objectFolower = _objectFolower;
		camera = _camera;
		cameraLook = _cameraLook;
		foreach (Transform item in camera.GetComponentsInChildren<Transform>()) {
			if(item.tag == "myUp")
			{
				UpObject = item;
			}
		}
		CapsuleTransform = _CapsuleTransform;
		landing = true;
		endPoint = _endPoint;
		drill = _drill;
		drillView = _drillView;
		startSpeed = _startSpeed;
		distanceToPlayer = Vector3.Distance(objectFolower.position,endPoint.position);
		proj = Vector3.ProjectOnPlane(objectFolower.forward,endPoint.position - objectFolower.position);
		// The turn takes half the time needed to cover the starting distance at startSpeed, e.g.
		// 300 units at speed 30 gives 300 / 60 = 5 s.
		RotateToAimLocal(distanceToPlayer / (startSpeed * 2));
		mainFlowController = _mainFlowController;

	}
	void Start()
	{
		MyMath.HidePanel(EndWindow.transform,0.5f);
		EndWindow.transform.gameObject.SetActive(false);
	}
	// Update is called once per frame
	void Update () {
		if(landing)
		{
			EndSceneMain();
		}
	}
	public void EndSceneMain()
	{
		float distanceLeft = Vector3.Distance(objectFolower.position,endPoint.position);
		// Progress is 0 at the starting distance and 1 at the landing point, clamped at both ends.
		// E.g. a start of 300 with 75 left gives 0.75, and the curve value there scales
		// startSpeed.
		float progress = Mathf.Max(Mathf.Min(1f,(1 - distanceLeft / this.distanceToPlayer)),0);
		float currentSpeed = drillSpeed.Evaluate(progress) * startSpeed;
		if(distanceLeft > minDistToCamera)
		{
			MoveCamera(currentSpeed);

		}
		else if(!cantland)
		{
			// This starts every frame inside 45 units until the coroutine sets cantland after its
			// two-second wait, so several coroutines can start. The notFirst check in
			// DrillMoveToEnd lets only the first move happen.
			StartCoroutine(landWithTween());

		}
		if(!nearlyStoped && distanceLeft < distToLand)
		{
			// Happens once: a push along the surface normal scaled by constantForcePower, landing
			// particles, and a one-second nose-down turn.
			constantForce.enabled = true;
			constantForce.force = constantForcePower * endPoint.up;
			particlesLand.gameObject.SetActive(true);
			RotateToAimGlobal(1f);
			mainFlowController.playerController.offRotationAndSlowSpeed();
			nearlyStoped = true;
		}
		if(!moveWithTween)
		{
			drill.position += (endPoint.position - objectFolower.position).normalized * currentSpeed * Time.deltaTime;
		}

		// Keeps path progress advancing at the main object's speed until it reaches the total
		// loop-free path length.
		if(mainFlowController.mainPathController.AllPathDistanceWithOutLoops > mainFlowController.mainPathController.mainObject.PositionInPathWithOutLoops)
			mainFlowController.mainPathController.mainObject.PositionInPathWithOutLoops+=mainFlowController.mainPathController.mainObject.speed*Time.deltaTime;

	}
	IEnumerator landWithTween()
	{
		yield return new WaitForSeconds(2f);
		// Dropping the part along the normal leaves the in-plane offset. Subtracting that offset
		// from the landing point gives the surface point under the drill view, which is then
		// lifted by 0.5. E.g. landing at the origin with up (0,1,0) and the view at (3,10,4):
		// offset (-3,0,-4), target (3,0.5,4).
		Vector3 projToLandPlane = Vector3.ProjectOnPlane(endPoint.position - drillView.position,endPoint.up);
		DrillMoveToEnd(-projToLandPlane + endPoint.position + endPoint.up * 0.5f);
		cantland = true;
		moveWithTween = true;
	}
	void MoveCamera(float speed)
	{
		objectFolower.position += (endPoint.position - objectFolower.position).normalized * speed * Time.deltaTime;
		newCamPoint = objectFolower.position - (endPoint.position - objectFolower.position).normalized * 40;
		// An angle under 90 degrees means the spot 40 units behind the follower is still ahead of
		// the camera. The camera then closes in at startSpeed, capped by the remaining gap so it
		// does not overshoot. Otherwise it moves along with the follower instead of backing up.
		if(Vector3.Angle(newCamPoint - camera.position,endPoint.position - objectFolower.position)<90)
			camera.position += (newCamPoint - camera.position).normalized * Mathf.Min(startSpeed * Time.deltaTime,Vector3.Distance(newCamPoint,camera.position));
		else
			camera.position += (endPoint.position - objectFolower.position).normalized * speed * Time.deltaTime;
	}
	public void RotateToAimLocal(float time)
	{
		GoTweenConfig config = new GoTweenConfig()
		    		.localRotation(new Vector3(-90,0,0),false);
		config.easeType = GoEaseType.Linear;
		Go.to(drillView,time,config);
	}
	public void RotateToAimGlobal(float time)
	{
		GoTweenConfig config = new GoTweenConfig()
		    		.rotation(Quaternion.LookRotation(-endPoint.up,drill.up),false);
		config.easeType = GoEaseType.Linear;
		Go.to(drill,time,config);
	}
	public void DrillMoveToEnd(Vector3 endPoint)
	{
		if(!notFirst)
		{
			notFirst = true;
			// Takes control from the player and clears the fuel and damage warnings before the
			// two-second move.
			mainFlowController.offDrillControllers();
			mainFlowController.lowFuel(false);
			mainFlowController.criticalDamageNotification(false);
			RotateToAimGlobal(1f);
			RotateToAimLocal(1f);
			GoTweenConfig config = new GoTweenConfig()
		    		.position(endPoint,false).onComplete((a)=>
		    			{
		    				waitSomeTimeToLoadNextScene();
		    			})
		    		.onBegin((e)=>
		    			{
		    				mainFlowController.stopShake();
		    			});
			config.easeType = GoEaseType.Linear;
			Go.to(drill,2f,config);
			
			mainFlowController.landingNotification(false);
			mainFlowController.playerController.tield.enabled = false;
			landAnimator.SetTrigger(triggerLand);
		}
	}
	void waitSomeTimeToLoadNextScene()
	{
		EndWindow.transform.position = camera.transform.position + camera.transform.forward * 20f;
		EndWindow.transform.gameObject.SetActive(true);
		EndWindow.rotation = Quaternion.LookRotation(camera.forward,tieldObject.up);
		EndWindow.gameObject.GetComponent<EndWindowParametrs>().SetParametrs(mainFlowController.playerController);
		MyMath.ShowPanel(EndWindow.transform,0.5f);
		if(mainFlowController.playerController!=null)
		{
			mainFlowController.playerController.eyeObject.gameObject.SetActive(true);
			mainFlowController.playerController.ShotAim.gameObject.SetActive(false);
		}
		if(mainFlowController.uiController!=null)
		{
			MyMath.HidePanel(mainFlowController.NoteController.transform,0.5f);
		}
		lOpen.levelname = mainFlowController.mainPathController.NextScene;
		mainFlowController.SaveMoneyAndLevel();
		DataSave.AddMoney(mainFlowController.playerController.LevelEndScore + mainFlowController.playerController.Nuts);
		if(MusicByType.currentMusicByType!=null)
			MusicByType.currentMusicByType.Play(MusicByType.musicTypes.victory);
		
		mainFlowController.OffMainMusic();
		mainFlowController.win();
	}
	Vector3 makeRayCast()
	{
		// Casts from the drill along the follower's forward and keeps the nearest hit tagged end.
		// Returns Vector3.zero if no tagged hit is found.
		Ray ray = new Ray(drill.position,objectFolower.forward);
		RaycastHit[] hits = Physics.RaycastAll(ray);
		Vector3 castPoint = Vector3.zero;
		foreach (var item in hits) {
			if(item.transform.tag == "end")
			{
				if(castPoint == Vector3.zero)
					castPoint = item.point;
				if(Vector3.Distance(item.point,drill.position)<Vector3.Distance(castPoint,drill.position))
				{
					castPoint = item.point;
				}
			}
		}
		return castPoint;
	}
}
