/*
 * Shared base for bosses. Unity's Start, OnEnable and OnDestroy are routed to the Init,
 * AfterEnable and AfterDestroy hooks, and the remaining virtual methods are empty defaults that
 * subclasses override as needed. It also holds the health values, the animator trigger names, the
 * audio and the handle of the running main-cycle coroutine.
 */
using UnityEngine;
using System.Collections;

public class Boss : MonoBehaviour {
	public int maxHealth;
	/// <summary>
	/// Set up by subclasses, usually from maxHealth in Init.
	/// </summary>
	protected int currentHealth;
	/// <summary>
	/// Lets a subclass run its middle attack just once.
	/// </summary>
	protected bool middleAttackMade;

	/// <summary>
	/// Kept so a subclass can stop or replace its running loop.
	/// </summary>
	protected Coroutine mainCycleCorutine;

	public string HitTrigger;
	public string AttackTrigger;
	public string DeathTrigger;
	public string RunTrigger;
	public string IdleBoolAnimation;

	public AudioClip BossMusic;
	public AudioSource MainBossSound;
    public AudioSource HitSound;

	void Start () {
		Init();
	}
	protected virtual void Init(){

	}

	protected virtual void StartBoss()
	{

	}

	protected virtual void Hit()
	{
    	
	}

	protected virtual void Attack()
	{
		
	}

	protected virtual void AimWasDetected(AimObject aim)
	{
		
	}

	protected virtual void DestroyAim(AimObject aim)
	{
		
	}

	protected virtual IEnumerator mainCycle()
	{
		yield return new WaitForSeconds(1);
	}

	protected virtual void checkMiddleAttack()
	{
		
	}

	protected virtual void middleAttack()
	{

	}

	protected virtual bool checkMonsterDeath()
	{
		return false;
	}
	protected virtual void Death(){

	}

	void OnEnable(){
		AfterEnable();
	}

	protected virtual void AfterEnable()
	{
		
	}

    void OnDestroy()
    {
        AfterDestroy();
    }

    protected virtual void AfterDestroy()
	{
		
	}
}
