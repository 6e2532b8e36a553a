/*
 * Central hub of a level. On Awake it picks the path controller for the clamped static
 * LevelNumber, passes itself to each assigned subsystem through Init, and publishes itself as
 * currentFlowController. Subsystems communicate through its public Action fields, which any of
 * them can subscribe to or invoke; this class itself listens to changeFog and death. It also
 * handles free mode, level saving, the fade into the next scene, and music fades done with Go
 * tweens on the main AudioSource.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class MainFlowController : MonoBehaviour {

	/// <summary>
	/// Static reference to the most recently initialised controller, so other code can reach it
	/// without a scene reference.
	/// </summary>
	public static MainFlowController currentFlowController;
	public static int LevelNumber;
	public MainPathController mainPathController;
	public PlayerController playerController;
	public DrillController drillController;
	public UIController uiController;
	public NotificationController NoteController;
	public ShakeEffectController ShakeController;
	public RandomSoundsAfterTime randomSounds;
	public List<MainPathController> AllMainPathControllers;
	public AudioSource mainMusic;
	private AudioClip mainAudio;
	public bool Test;
	public int testId;
	public Text testText;
	public static bool targetFrameRateSet;
	bool freeMode;
	public Fade fade;

	#region Actions
	/// <summary>
	/// Each action starts as an empty delegate, so it can be invoked without a null check even when
	/// nothing has subscribed.
	/// </summary>
	public Action<float,float> ChangeAreaColliderSize = delegate(float a, float b) {
	};
	public Action<float> ChangeAreaCameraSize = delegate(float a) {
	};
	public Action<float> getHit = delegate(float a) {
	};
	public Action<float> getHealth = delegate(float a) {
	};
	public Action<float> getNut = delegate(float a) {
	};
	public Action<float> getFuel = delegate(float a) {
	};
	public Action<float> getRocket = delegate(float a) {
	};
	public Action<float> changeSpeed = delegate(float a) {
	};
	public Action<Color,float,float> changeFog = delegate(Color a, float b, float c) {
	};
	public Action<Transform,Transform,float> startParametrs = delegate(Transform a,Transform b ,float c) {
	};
	public Action startPlayLevel = delegate() {
	};
	public Action startPlayMarker = delegate() {
	};
	public Action<Transform> landDrill = delegate(Transform a) {
	};
	public Action offDrillControllers = delegate() {
	};
	public Action<float> pathCompletePercent = delegate(float a) {
	};
	public Action<float> healthPercent = delegate(float a) {
	};
	public Action<float> fuelPercent = delegate(float a) {
	};
	public Action<string,float> simpleNotification = delegate(string a, float b) {
	};
	public Action<NotificationController.notificationType,float> simpleNotificationWithType = delegate(NotificationController.notificationType a, float b) {
	};
	public Action<List<string>,float> centerTextNotification = delegate(List<string> a, float b) {
	};
	public Action<float> startCenterNotification = delegate(float a) {
	};
	public Action<Vector3,NotificationController.flyNotificationTypes> flyNotification = delegate(Vector3 a, NotificationController.flyNotificationTypes b) {
	};
	public Action offNotifications = delegate() {
	};
	public Action stopShake = delegate() {
	};
	public Action<float,ShakeEffectController.ShakeType> shakePlayer = delegate(float a, ShakeEffectController.ShakeType b) {
	};
	public Action stopInTunnel = delegate() {
	};
	public Action startInTunnel = delegate() {
	};
	public Action startCycleTunnel = delegate() {
	};
	public Action startBoss = delegate() {
	};
	public Action offTunnelCycle = delegate() {
	};
	public Action death = delegate() {
	};
	public Action win = delegate() {
	};
	public Action<bool> landingNotification = delegate(bool b){
	};
	public Action<bool> criticalDamageNotification = delegate(bool b){
	};
	public Action<float,NotificationController.centerNoteImageType> centerImageNotification = delegate(float a, NotificationController.centerNoteImageType b) {
	};
	public Action<bool> lowFuel = delegate(bool b){
	};
	public Action<float, PathHud.PathICO> importantICO = delegate(float e, PathHud.PathICO f) {
	};
	public Action<int> NutCount = delegate(int a) {
	};
	public Action<int> RocketCount = delegate(int a) {
	};

	#endregion

	
	void Awake()
	{
		Init();
	}
	void Init()
	{
		// Clamps the level into the list's range, e.g. LevelNumber 9 with 5 path controllers
		// becomes 4, and -1 becomes 0.
		LevelNumber = Mathf.Max(0,Mathf.Min(LevelNumber,AllMainPathControllers.Count - 1));
		// Test mode replaces the level with testId, capped only at the top.
		if(Test)
			LevelNumber = Mathf.Min(testId,AllMainPathControllers.Count - 1);
		mainPathController = AllMainPathControllers[LevelNumber];
		// These subscriptions are removed in OnDestroy, so a destroyed controller no longer
		// handles fog or death.
		changeFog += ChangeFog;
		death += checkDeathForFreeMode;
		InitMainObjects();
		currentFlowController = this;
		// The static flag makes the 60 fps target apply only once per application run, not once
		// per scene load.
		if(!targetFrameRateSet)
		{
			targetFrameRateSet = true;
			Application.targetFrameRate = 60;
		}
		// Indexes 0 to 7 show as Level 1 to Level 8; any higher index is labelled free mode.
		if(LevelNumber<=7)
			testText.text = "Level " + (LevelNumber + 1);
		else
			testText.text = "Free Mode";
		// Keeps the starting clip so ChangeMusicToFight can switch back to it.
		mainAudio = mainMusic.clip;
	}
	void InitMainObjects()
	{
		if(playerController!=null)
		{
			playerController.Init(this);
		}
		if(mainPathController!=null)
		{
			mainPathController.Init(this);
		}
		if(drillController!=null)
		{
			drillController.Init(this);
		}
		if(uiController!=null)
		{
			uiController.Init(this);
		}
		if(NoteController!=null)
		{
			NoteController.Init(this);
		}
		if(ShakeController!=null)
		{
			ShakeController.Init(this);
		}
		if(randomSounds!=null)
		{
			randomSounds.Init(this);
		}
	}
	void checkDeathForFreeMode()
	{
		// In free mode, death saves the distance reached along the path, truncated to an int.
		if(freeMode)
		    DataSave.SaveMaxDistance((int)mainPathController.mainObject.PositionInPath);
	}
	public void FreeMode()
	{
		freeMode = true;
		uiController.pathHud.gameObject.SetActive(false);
		uiController.freeHud.gameObject.SetActive(true);
		uiController.freeHud.setMaxDistance(DataSave.GetMaxDistance());
		playerController.SetFreeMode();
	}
	void ChangeFog(Color color, float start, float end)
	{
		// Each call creates a new GameObject carrying a ChangeFog component, which performs the
		// fog change.
		GameObject fogObject = new GameObject("changeFog");
		ChangeFog fogChanger = fogObject.AddComponent<ChangeFog>();
		fogChanger.Change(color,playerController,start,end);
	}

	void OnDestroy()
	{
		changeFog -= ChangeFog;
		death -= checkDeathForFreeMode;
	}
	public void LoadNextSceneInTheGame()
	{
		StartCoroutine(fadeAndOut());
	}
	public void SaveMoneyAndLevel()
	{
		// Records LevelNumber + 1 as finished, so clearing index 0 stores 1.
		DataSave.SetLevelFinished(LevelNumber + 1);
	}
	IEnumerator fadeAndOut()
	{
		fade.OnFade();
		yield return new WaitForSeconds(1);
		// Adds a fixed 10 money one second after the fade starts, just before the next scene
		// loads.
		DataSave.AddMoney(10);
		Application.LoadLevel(mainPathController.NextScene);
	}

	public void OffMainMusic()
	{
		GoTweenConfig config = new GoTweenConfig()
			.floatProp("volume",0,false).onComplete((e)=>{mainMusic.Stop();
		});
		Go.to(mainMusic,1f,config);
	}
	public void ChangeMusicToFight(AudioClip clip,bool toFight)
	{
		// Proceeds when there is a fight clip or when switching back; asking for a fight with no
		// clip does nothing. When switching back, the clip argument is ignored and the saved main
		// clip is used.
		if(clip!=null || !toFight)
		{
			AudioClip nextClip;
			if(toFight)
				 nextClip= clip;
			else
				nextClip = mainAudio;

			GoTweenConfig config = new GoTweenConfig()
				.floatProp("volume",0,false).onComplete((e)=>
					{	mainMusic.clip = nextClip;
						// The new clip restarts from the beginning, then fades back to full volume
						// over 0.3 s.
						mainMusic.time = 0;
						mainMusic.Play();
						GoTweenConfig fadeInConfig = new GoTweenConfig()
				    		.floatProp("volume",1,false);
						Go.to(mainMusic,0.3f,fadeInConfig);
					});
			Go.to(mainMusic,0.3f,config);
		}
	}

}
