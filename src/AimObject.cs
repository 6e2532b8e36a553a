using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// состояния, жизни и т.д. в прицеле 
/// </summary>
public class AimObject : MonoBehaviour {

	/// <summary>
	/// состояния
	/// </summary>
	public enum aimStates{
		/// <summary>
		/// прицелы неактивны
		/// </summary>
		notActive,
		/// <summary>
		///  обнаружены
		/// </summary>
		active,
		/// <summary>
		/// уничтожить выстрелом
		/// </summary>
		destroyShot,
		/// <summary>
		/// уничтожено
		/// </summary>
		destroy,
		/// <summary>
		/// Used by OffAim after player death; Update never re-arms from this state, so only OnAim
		/// or OnEnable bring the target back.
		/// </summary>
		none
	}
	/// <summary>
	/// НЕактивный прицел
	/// </summary>
	public Transform AimNotActiveObject;
	/// <summary>
	/// АКТИВНЫЙ прицел
	/// </summary>
	public Transform AimActiveObject;
	/// <summary>
	/// взрыв
	/// </summary>
	public Transform Explosion;
	/// <summary>
	/// звуки
	/// </summary>
	public RandomAudio audio;
	/// <summary>
	/// дистанция обнаружения?
	/// </summary>
	private float detectDistance = 150;
	/// <summary>
	/// объект игрока
	/// </summary>
	private PlayerController player;
	/// <summary>
	/// Lives - жизни
	/// </summary>
	public int Lives = 1;
	/// <summary>
	/// текущее состояние
	/// </summary>
	public aimStates myState;
	/// <summary>
	/// должен ли объект самоуничтожиться
	/// </summary>
	public bool simpleDestroy = true;
	/// <summary>
	/// действие по уничтожению
	/// </summary>
	public Action<AimObject> ActionDestroy = (AimObject a) => { };
	/// <summary>
	/// действие по попаданияю
	/// </summary>
	public Action Hit = () => { };
	/// <summary>
	/// действие по обнаружению
	/// </summary>
	public Action<AimObject> Detect = (AimObject f) => { };
	/// <summary>
	/// случайное время
	/// </summary>
	private float ramdomTime = 5f;
	/// <summary>
	/// стартовый размер...
	/// </summary>
	public Vector3 startScale;

	/// <summary>
	/// не активировать после попадания
	/// </summary>
	public bool doNotActiveAfterHit;
	/// <summary>
	/// масштабировать?
	/// </summary>
	public Transform objectToScale;
	/// <summary>
	/// If no player is found the object is destroyed, and switched off so that Update does not run
	/// this frame with the null player.
	/// </summary>
	private void Start(){
		player = MainFlowController.currentFlowController.playerController;
		if(player == null){
			DestroyFromGame();
			enabled = false;
		}
		// Unsubscribed in OnDestroy; keep both in step or death will call into a destroyed target.
		MainFlowController.currentFlowController.death += OffAim;
		Explosion.gameObject.SetActive(false);
	}
	private void Update()
	{
		if (myState == aimStates.notActive)
		{
			// Only reveals the inactive marker within 150 units of the camera; it is never hidden
			// again here when the player moves away.
			if (detectDistance > (this.transform.position - player.CameraParent.position).magnitude)
			{
				AimNotActiveObject.gameObject.SetActive(true);
			}
			// Lock-on needs the shot reticle visible and at least one rocket, because a successful
			// lock spends one rocket.
			if (player.ShotAim.gameObject.activeSelf && player.Rocket > 0)
			{
				CheckIfInAim();
			}
		}
		// Both markers face the camera every frame, in every state, so they read as billboards.
		AimNotActiveObject.transform.forward = -(this.transform.position - player.CameraParent.position);
		AimActiveObject.transform.forward = -(this.transform.position - player.CameraParent.position);
	}
	public void OffAim(){
		// A pending re-arm would bring the target back after this.
		if (reArm != null) StopCoroutine(reArm);
		myState = aimStates.none;
		AimNotActiveObject.gameObject.SetActive(false);
		AimActiveObject.gameObject.SetActive(false);
	}
	private Coroutine reArm;
	public void OnAimAfterSmallRandomTime(){
		reArm = StartCoroutine(WaitSomeTimeToActive());
	}
	public void OnAim(){
		myState = aimStates.notActive;
	}
	public bool HideAimAfterDetect;
	private void CheckIfInAim(){
		float distToCamera = (this.transform.position - player.CameraParent.position).magnitude;
		// Widens the hit cone by the marker's apparent half-size: atan(0.4*scale/dist) in degrees.
		// For scale 10 at distance 100 that is atan(0.04), about 2.3 degrees.
		float localAngle = Mathf.Atan(((AimActiveObject.localScale.x*0.4f)/distToCamera))/(Mathf.PI)*180;
		if(Vector3.Angle((this.transform.position - player.CameraParent.position).normalized,
			(player.ShotAim.position - player.CameraParent.position).normalized)
			- localAngle< player.maxAngleForShotAim){
			// Detection distance is checked again so a target outside 150 units cannot be locked
			// even if it is under the reticle.
			if (detectDistance > (this.transform.position - player.CameraParent.position).magnitude) {
				// The rocket is taken at lock time, before the rocket flies.
				MainFlowController.currentFlowController.getRocket(-1);
				myState = aimStates.active;
				AimNotActiveObject.gameObject.SetActive(false);
				AimActiveObject.gameObject.SetActive(true);
				Detect(this);
				if(MusicByType.currentMusicByType != null){
					MusicByType.currentMusicByType.Play(MusicByType.musicTypes.buttonPlay);	
				}

                // The 0.2 s delay lets the active marker show before the rocket is launched.
                StartCoroutine(waitSmallTimeBeforeStartShot());
				if(HideAimAfterDetect){
					StartCoroutine(hideActiveAim());
				}
			}
		}
	}

	private IEnumerator hideActiveAim(){
		yield return new WaitForSeconds(0.25f);
		AimActiveObject.gameObject.SetActive(false);
	}
	private IEnumerator waitSmallTimeBeforeStartShot(){
		yield return new WaitForSeconds(0.2f);
		// State changes to destroyShot only after launch; until then the state stays active, so
		// CheckIfInAim cannot lock it twice.
		DestroymeWithWeapon();
		myState = aimStates.destroyShot;
	}
	private void DestroymeWithWeapon(){
		GameObject bullet = player.CreateNewBullet();
		Vector3 front = (this.transform.position - player.CameraParent.position).normalized;
		bullet.transform.forward = front;
		// The waypoint is halfway from drill to target, pushed 20 units sideways in a random
		// direction perpendicular to the line of flight, so each rocket arcs on a different curve.
		Vector3 side = player.Drill.position + (transform.position - player.Drill.position)*0.5f + Vector3.ProjectOnPlane(new Vector3(UnityEngine.Random.value-0.5f,UnityEngine.Random.value - 0.5f,UnityEngine.Random.value-0.5f),front).normalized*20;
		// The rocket tweens to the side waypoint in 0.3 s, then a RocketFolower homes it onto the
		// target for another 0.3 s and calls afterHit on arrival.
		GoTweenConfig tween = new GoTweenConfig().position(side, false).onComplete((e) =>{
			bullet.AddComponent<RocketFolower>().StartFolow(this.transform, 0.3f, () =>{
				afterHit(bullet);
			});
		});
		tween.easeType = GoEaseType.SineInOut;
		Go.to(bullet.transform, 0.3f, tween);
		// Hides the explosion 2 s after launch, counted from the launch rather than the impact.
		StartCoroutine(WaitSomeTimeToActiveParticles());
	}
	private void afterHit(GameObject bullet){
		audio.Play();
		bullet.SetActive(false);
		Explosion.gameObject.SetActive(true);
		Explosion.GetComponent<ParticleSystem>().Play();
		Lives--;
		AimNotActiveObject.gameObject.SetActive(false);
		AimActiveObject.gameObject.SetActive(false);
		if(Lives<=0){
			// ActionDestroy runs before the shrink starts and before the state is set, so
			// listeners still see the destroyShot state.
			ActionDestroy(this);
			if(simpleDestroy){
				StartCoroutine(waitSmallTimeBeforeDestroy());
			}
			myState = aimStates.destroy;
		}else{
			// A target with lives left also enters destroy, which blocks lock-on until
			// WaitSomeTimeToActive resets it to notActive.
			myState = aimStates.destroy;
			if(!doNotActiveAfterHit){
				reArm = StartCoroutine(WaitSomeTimeToActive());
			}
		}
		// Hit fires on every impact, fatal or not, after the state has been updated.
		Hit();
	}
	IEnumerator WaitSomeTimeToActive(){
		// Waits a random 0 to 5 seconds before the target can be locked again.
		yield return new WaitForSeconds(ramdomTime * UnityEngine.Random.value);
		myState = aimStates.notActive;
	}
	IEnumerator WaitSomeTimeToActiveParticles(){
		yield return new WaitForSeconds(2f);
		Explosion.gameObject.SetActive(false);
	}
	IEnumerator waitSmallTimeBeforeDestroy(){
		// Falls back to scaling the whole object when no child is assigned.
		if(objectToScale == null){
			objectToScale = this.transform;
		}
		var newConfig = new GoTweenConfig().scale(new Vector3(0, 0, 0), false);
		newConfig.easeType = GoEaseType.Linear;
		Go.to(objectToScale, 0.5f, newConfig);

		// Waits 1 s, longer than the 0.5 s shrink, so the object is fully collapsed before it is
		// deactivated.
		yield return new WaitForSeconds(1f);
		audio.Stop();
		// Deactivates rather than destroys, so the object can be reused; OnEnable restores scale
		// and state.
		this.gameObject.SetActive(false);
	}
	private void DestroyFromGame(){
		Destroy(this.gameObject);
	}
	private void SDestroy(){
		audio.Stop();
	}
	/// <summary>
	/// Reset on every enable: markers hidden, the scale shrunk by a previous death (of objectToScale
	/// when one is assigned) restored from startScale, and lock-on re-armed.
	/// </summary>
	private void OnEnable(){
		AimNotActiveObject.gameObject.SetActive(false);
		AimActiveObject.gameObject.SetActive(false);
		(objectToScale != null ? objectToScale : transform).localScale = startScale;
		myState = aimStates.notActive;
	}
	void OnDestroy(){
		MainFlowController.currentFlowController.death -= OffAim;
	}

}
