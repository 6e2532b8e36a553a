using UnityEngine;
using System.Collections;

/// <summary>
/// A bomb that bursts when the drill comes within bombDetectRadius or when its time runs out: the
/// visual hides and the explosion and sound play. A burst within the radius hits the drill. Also
/// the player's engine, which bursts only on death (its radius is 0).
/// </summary>
public class SimpleBomb : MonoBehaviour {
	public Transform visual;
	public int bombDetectRadius;
	public float damage = 20;
	public ParticleSystem explosion;
	public AudioSource burstSound;
	/// <summary>
	/// Set when its tunnel is retired: once burst, the bomb switches itself off.
	/// </summary>
	[System.NonSerialized]
	public bool visibleFalse;
	/// <summary>
	/// Seconds the explosion is left to play before a retired bomb switches off.
	/// </summary>
	public float offAfterBurst = 2;
	private MainFlowController mainFlowController;
	private bool bursted;
	private float burstTime;

	/// <summary>
	/// Makes a pooled bomb whole again.
	/// </summary>
	public void Init(MainFlowController _mainFlowController){
		mainFlowController = _mainFlowController;
		StopAllCoroutines();
		bursted = false;
		visibleFalse = false;
		visual.gameObject.SetActive(true);
		if(explosion != null){
			explosion.Stop();
			explosion.Clear();
		}
	}

	public void BurstAftersomeTime(int time){
		StartCoroutine(BurstAfter(time));
	}

	IEnumerator BurstAfter(int time){
		yield return new WaitForSeconds(time);
		Burst();
	}

	float DistanceToDrill(){
		return Vector3.Distance(transform.position, mainFlowController.playerController.Drill.position);
	}

	void Update(){
		if(mainFlowController == null)
			return;
		if(!bursted){
			if(DistanceToDrill() < bombDetectRadius)
				Burst();
		}else if(visibleFalse && Time.time - burstTime >= offAfterBurst){
			gameObject.SetActive(false);
		}
	}

	public void Burst(){
		if(bursted)
			return;
		bursted = true;
		burstTime = Time.time;
		visual.gameObject.SetActive(false);
		if(explosion != null)
			explosion.Play();
		if(burstSound != null)
			burstSound.Play();
		if(mainFlowController != null && DistanceToDrill() < bombDetectRadius){
			mainFlowController.getHit(damage);
			mainFlowController.flyNotification(mainFlowController.playerController.Drill.position, NotificationController.flyNotificationTypes.Damage);
		}
	}
}
