/*
 * Plays the drill's engine sounds and turns its collisions into particles, shake, damage and
 * notifications. Init must run first: it stores the flow controller, subscribes DrillOn and
 * Landing to its start and landing events, and reads the physics components; OnDestroy
 * unsubscribes through the same reference. Update keeps the engine pitch tied to speed.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// контроллер бура
/// </summary>
public class DrillController : MonoBehaviour {
	/// <summary>
	/// главный контроллер
	/// </summary>
	private MainFlowController mainFlowController;
	/// <summary>
	/// префабы звуков
	/// </summary>
	public GameObject ParticleExample;
	/// <summary>
	/// звук удара
	/// </summary>
	public AudioSource Hit;
	public Transform objectFolower;
	public CapsuleCollider ColliderArea;
	private float power = 1410000f;
	private ConstantForce constanceForce;
	private ConfigurableJoint joint;
	private int maxCount = 3;
	private int current;
	private Transform Aim;
	private float spring = 3000*1000;
	private float maxVelocity = 50;
	public AudioSource engine;
	public AudioSource engineOn;
	public AudioSource engineOff;
	public AnimationCurve enginePitchByVelocity;
	public AudioClip engineNormal;
	public AudioClip engineBad;
	public void CahngeSoundToNormalEngine(){
		engine.clip = engineNormal;
		engine.Play();
	}
	public void CahngeSoundToBadEngine(){
		engine.clip = engineBad;
		engine.Play();
	}
	private float hitCoef = 15;
    private float forcePower = 600000f;
	public void Init(MainFlowController _mainFlowController){
		this.mainFlowController = _mainFlowController;
		mainFlowController.startPlayMarker += DrillOn;
		mainFlowController.offDrillControllers += Landing;
		AfterInit();

	}
	private void DrillOn(){
		engineOn.volume = 2f;
		engineOn.Play();
		StartCoroutine(enginePlay());
	}
	/// <summary>
	/// запуск двигателей
	/// </summary>
	/// <returns>корутина</returns>
	IEnumerator enginePlay(){
		// The looping engine starts silent two seconds after the start-up sound and fades to full
		// volume over two more seconds.
		yield return new WaitForSeconds(2f);
		engine.volume = 0;
		engine.Play();
		GoTweenConfig volConfig = new GoTweenConfig().floatProp("volume", 1f, false);
		volConfig.easeType = GoEaseType.Linear;
		Go.to(engine, 2f, volConfig);
	}
	private void Landing(){
		GoTweenConfig volConfig = new GoTweenConfig().floatProp("volume", 0f, false).onComplete((e) => {
		});
		engineOff.Play();
		volConfig.easeType = GoEaseType.Linear;
		Go.to(engine, 2f, volConfig);
	}
	/// <summary>
	/// настройка
	/// </summary>
	private void AfterInit(){
		constanceForce = this.GetComponent<ConstantForce>();
		joint = this.GetComponent<ConfigurableJoint>();
		if(joint!=null){
			Aim = joint.connectedBody.transform;
		}
	}

	private void Update(){
		// Speed is capped at maxVelocity and scaled to 0..1 for the curve, so 25 units per second
		// reads the curve at 0.5 and anything from 50 up reads it at 1.
		engine.pitch = enginePitchByVelocity.Evaluate(Mathf.Min(this.GetComponent<Rigidbody>().velocity.magnitude, maxVelocity)/maxVelocity);
	}
	/// <summary>
	/// при столкновении
	/// </summary>
	/// <param name="collision"></param>
	private void OnCollisionEnter(Collision collision){
		Vector3 hitPosition = new Vector3();
		Vector3 hitPoint = new Vector3();
		int placeType = 0;
		foreach (ContactPoint cp in collision.contacts){
			// At most maxCount particle bursts can be live at once: each spawn raises current and
			// WaitSomeTime lowers it a second later. The normal, point and layer kept are those of
			// the last spawned contact, and stay zero when every contact is skipped.
			if(maxCount>current){				
				GameObject partic = Instantiate(ParticleExample, cp.point, Quaternion.LookRotation(cp.normal));
				partic.transform.up = cp.normal;
				current++;
				StartCoroutine(WaitSomeTime());
				hitPosition = cp.normal;
				hitPoint = cp.point;
				placeType = collision.gameObject.layer;
			}
		}



		if(collision.transform.tag == "obstacle"){
			Vector3 h = objectFolower.forward;
			float d = Vector3.ProjectOnPlane(hitPosition, h).magnitude;

			if(d<0.1f){
				Vector3 newUp = Vector3.ProjectOnPlane(hitPosition, h).normalized;
				if (newUp == Vector3.zero){
					newUp = Vector3.ProjectOnPlane(transform.position - hitPoint, h).normalized;

				}
			}
		}
		if(collision.gameObject.tag != "end"){//проигрывание эффектов при столкновении
			float angleDamage = Vector3.Angle(transform.forward, -hitPosition);
			float velocityDamage = Mathf.Min(100, this.GetComponent<Rigidbody>().velocity.magnitude)/5;

			// Damage peaks at a 60 degree angle between forward and the reversed normal: 60 gives
			// (1 - 0.5) * 60 = 30, while 0 and anything from 120 up give 0; the shake uses the
			// same factor, 0.5 here.
			mainFlowController.shakePlayer((1 - Mathf.Min(120, angleDamage) / 120f), ShakeEffectController.ShakeType.Hit);

			mainFlowController.getHit((1 - Mathf.Min(120, angleDamage) / 120f) * angleDamage);
			// Layer 4 is Unity's built-in Water layer, which gets the water-damage notification
			// instead.
			if(placeType != 4){
				mainFlowController.flyNotification(hitPoint, NotificationController.flyNotificationTypes.Damage);

			}else{
				mainFlowController.flyNotification(hitPoint, NotificationController.flyNotificationTypes.WaterDamage);
			}
			Hit.time = 0;
			Hit.Play();	
		}
	}

	IEnumerator WaitSomeTime(){
		yield return new WaitForSeconds(1);
		current--;
	}
	void OnDestroy(){
		mainFlowController.startPlayMarker -= DrillOn;
		mainFlowController.offDrillControllers -= Landing;

	}
}
