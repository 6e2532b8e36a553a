/*
 * Drives the main object along the path. Update eases speed toward speedIWant, passes speed times
 * frame time to MainPathController, and turns the object to face dirrection. MainFlowController
 * events set the wanted speed, and stop or resume the easing for tunnel stops. criticalAngle keeps
 * the last turn larger than 1 degree, and ObjectFolower reads it. mainPathController must be
 * assigned before Start, which calls it.
 */
using UnityEngine;

public class ObjectInPath : MonoBehaviour {

	public float speedIWant{
		get;
		set;
	}

	public float speed{
		get;
		set;
	}

	float acceleration = 15;
	float distanceINeedToFinish = 170;

	private MainFlowController mFlowController;


	//for main object
	[System.NonSerialized]
	public MainPathController mainPathController;
	public float PositionInPath;
	public float PositionInPathWithOutLoops;
	[System.NonSerialized]
	public int currentTunelId;

	public Vector3 dirrection;
	public float criticalAngle;

	

	public void Init(MainFlowController _mFlowController){
		mFlowController  = _mFlowController;
		mFlowController.changeSpeed += changeSpeed;
		mFlowController.stopInTunnel += stopInTheTunnel;
		mFlowController.startInTunnel += startInTheTunnel;

	}
	//for complex faling 
	public Tunnel returnTunnelForPlayer(float distance) {
		// If the point distance behind PositionInPath falls before the current tunnel's start, it
		// belongs to the previous tunnel, or to none on the first tunnel. Example: start 100,
		// position 105 and distance 10 give 100 > 95, so the previous tunnel is returned.
		if (mainPathController.allExistedTunels [currentTunelId].startPointCoordinate > PositionInPath - distance) {
			if (currentTunelId >= 1) {
				return mainPathController.allExistedTunels [currentTunelId - 1];
			} else {
				return null;
			}
		} else {
			return mainPathController.allExistedTunels [currentTunelId];
		} 
	}
		


		
		/// <summary>
		/// On the last tunnel, the current one is returned.
		/// </summary>
		public Tunnel returnNextTunnel() {
		if(currentTunelId+1 < mainPathController.allExistedTunels.Count) {
			return mainPathController.allExistedTunels[currentTunelId+1];
		}else {
			return mainPathController.allExistedTunels[currentTunelId];
		}
		}



	public void OffSpeed(float time){
		cantCahngeSpeedInUpdate = true;
		mFlowController.changeSpeed -= changeSpeed;
		GoTweenConfig conf = new GoTweenConfig ().floatProp ("speed", 0f);
		conf.easeType=GoEaseType.Linear;
		Go.to (this, time, conf);
		
	}

	bool cantCahngeSpeedInUpdate;
	void stopInTheTunnel(){
		cantCahngeSpeedInUpdate = true;
		GoTweenConfig conf = new GoTweenConfig ().floatProp ("speed", 0f);
		conf.easeType=GoEaseType.Linear;
		// A linear ramp from speed v to 0 over 170 / v seconds covers v times that time over 2,
		// which is 85 units whatever v is. Easing stays blocked until startInTheTunnel.
		Go.to (this, distanceINeedToFinish/speed, conf);

	}

	void startInTheTunnel(){
		cantCahngeSpeedInUpdate = false;
	}


	void changeSpeed(float speed){
		speedIWant=speed;
	}

	// Use this for initialization
	void Start () {
		mainPathController.SetObjectStartPosition ();
		speedIWant = speed;
		criticalAngle = 0;
	}

	// Update is called once per frame
	void Update () {
		if (!cantCahngeSpeedInUpdate) {
			if (speedIWant != speed) {
				// Speed changes by at most acceleration times deltaTime per frame. From 10 toward
				// 20 at 0.02 s frames, it rises 0.3 each frame, then snaps once the gap is smaller
				// than a step.
				if (Mathf.Abs (speedIWant - speed) > Time.deltaTime * acceleration) {
				speed += Mathf.Sign (speedIWant - speed) * Time.deltaTime * acceleration;
			} else {
				speed = speedIWant;
			}
			}
		}
		mainPathController.ChangeMainObjectPosition (speed*Time.deltaTime);


		float newAngle = Vector3.Angle (dirrection, transform.forward);

		
		if (newAngle > 1) {
			criticalAngle = newAngle;

		}
			
	
		if (dirrection != Vector3.zero) {

			transform.forward = dirrection;
		}
		

	}


	void OnDestroy () {
		if (mFlowController != null) {
			mFlowController.changeSpeed -= changeSpeed;
			mFlowController.stopInTunnel -= stopInTheTunnel;
			mFlowController.startInTunnel -= startInTheTunnel;
		}
	}
}
