/*
 * Shows on-screen notifications in response to MainFlowController events: a top text panel, a
 * centre text sequence, centre image sequences or a single image, fly-up panels, and the
 * critical-damage and parking indicators. Init subscribes the handlers and OnDestroy removes them,
 * so Init must run before any event can reach this object. The top panel runs as a coroutine
 * tracked through noteState. Each centre sequence step calls HideUpNotification, which stops that
 * coroutine and hides the panel. Sounds play through MusicByType.currentMusicByType only when it
 * exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NotificationController : MonoBehaviour {

	private MainFlowController mainFlowController;


	//notifications
	public Transform NotificationPanel;
	public UnityEngine.UI.Text textBox;

//center text notifications
	public UnityEngine.UI.Text TextCenter;

	/// <summary>
	/// Inspector pairing of a fly-up panel with the event type that triggers it.
	/// </summary>
	[System.Serializable]
	public class FlyNotificationViews
	{
		public Transform panel;
		public flyNotificationTypes type;
	}
	
	public enum flyNotificationTypes {
		Damage,
		AddHealth,
		AddFuel,
		AddNut,
		AddRocket,
		WaterDamage
	

	}


//fly notifications
	public List<FlyNotificationViews> flyNotifications;
//image in the center
	public UnityEngine.UI.Image CenterImage;

//game start notifications

	public List<Sprite> GameStartSprites;

//tunnel center notifications

	public enum centerNoteImageType{
		monster,
		tunnel
	}
	public Sprite SmallTunnelNotification;
	public Sprite MonsterNotification;

	
	//NOTIFICATION STATES
	public enum showNotificationStates{
		notWorking,
		makeVisible,
		workind,
		makeNotVisible
	}
	
	/// <summary>
	/// Tracks where the top panel's coroutine is. makeNotification reads it to choose a full
	/// fade-in or a text swap. A stopped coroutine leaves the state at its last value.
	/// </summary>
	private showNotificationStates noteState;

	public enum notificationType{
		Danger,
		Attention,
		Jolting,
		NearlyDestroy,
		Death,
		FuelAlmostOver,
		Fire
	}

	//critical damage notification

	private bool canMakeCriticalNotification=true;
	public BlinkingImage CriticalDamage;
	public BlinkingImage ParkingArea;


	public void Init(MainFlowController _mainFlowController){
		mainFlowController=_mainFlowController;
		mainFlowController.simpleNotification+=makeNotification;
		mainFlowController.centerTextNotification+=centerTextNotification;
		mainFlowController.startCenterNotification+=canterStartImageNotification;
		mainFlowController.simpleNotificationWithType+=makeNotificationWithType;
		mainFlowController.flyNotification+=MakeFlyNotification;
		mainFlowController.offNotifications+=OffNotifications;
		mainFlowController.criticalDamageNotification+=CriticalDrillState;
		mainFlowController.landingNotification+=Landing;
		mainFlowController.centerImageNotification+=TunnelCenterImageNotification;


		// HidePanel runs while the panel is still active, so GetComponentsInChildren finds its
		// children and disables their colliders; only then is the panel deactivated.
		noteState = showNotificationStates.notWorking;
		MyMath.HidePanel (NotificationPanel, 0.05f);
		NotificationPanel.gameObject.SetActive (false);

		CenterImage.gameObject.SetActive (false);
	}


	/// <summary>
	/// Maps each type to a fixed message and shows it like a plain notification. An unlisted value
	/// shows nothing.
	/// </summary>
	public void makeNotificationWithType(notificationType NType, float time){
	

		switch (NType) {
		case notificationType.Danger :
			makeNotification ("Danger Ahead!!!",time);
			break;
		case notificationType.Attention :
			makeNotification ("Attention!",time);
			break;
		case notificationType.Jolting :
			makeNotification ("Jolting,Critical!",time);
			break;
		case notificationType.NearlyDestroy :
			makeNotification ("Drill nerly destroy!",time);
			break;
		case notificationType.Death :
			makeNotification ("Mission Aborted!",time);
			break;
		case notificationType.FuelAlmostOver :
			makeNotification ("Fuel Almost Over!",time);
			break;
		case notificationType.Fire :
			makeNotification ("FIRE!!!!!!!",time);
			break;
			
		default:
			break; 
		}


	}

	void makeNotification(string note, float time){

		// The panel is activated before killAllTweens because inactive children are skipped by
		// GetComponentsInChildren. StopAllCoroutines then ends any running thread, so it cannot
		// hide the panel under the new text.
		NotificationPanel.gameObject.SetActive (true);
		MyMath.killAllTweens (NotificationPanel.transform);
		StopAllCoroutines ();
		if (MusicByType.currentMusicByType != null) {
			MusicByType.currentMusicByType.Play (MusicByType.musicTypes.notification);
		}



		// Full fade-in unless the panel is fully shown. If it is, the text is swapped and the
		// visible time restarts.
		if (noteState != showNotificationStates.workind) {
			try {
				StartCoroutine (NotificationThread (time, 0.5f, note));
			} catch (System.Exception) {}
		}else {
			StartCoroutine (SimpleNotificationThread (time, 0.5f, note));
		}


	}
	
	/// <summary>
	/// Full cycle. With time 2 and fade 0.5: makeVisible for 0.5 s, workind for 2 s, makeNotVisible
	/// for 0.5 s, then notWorking and deactivated, 3 s in all.
	/// </summary>
	IEnumerator NotificationThread(float timeToWork,float timeToHideShow,string note){
		
		textBox.text = note;
		
		noteState = showNotificationStates.makeVisible;
		
		MyMath.ShowPanel (NotificationPanel.transform, timeToHideShow);
		yield return new WaitForSeconds(timeToHideShow);
		noteState = showNotificationStates.workind;
		yield return new WaitForSeconds(timeToWork);
		noteState = showNotificationStates.makeNotVisible;
		
		
		MyMath.HidePanel (NotificationPanel.transform, timeToHideShow);
		yield return new WaitForSeconds(timeToHideShow);
		noteState = showNotificationStates.notWorking;
		NotificationPanel.gameObject.SetActive (false);
	}

	
	/// <summary>
	/// Used when the panel is already fully shown, so the fade-in is skipped, the text changes at
	/// once and the visible time starts again from zero.
	/// </summary>
	IEnumerator SimpleNotificationThread(float timeToWork,float timeToHideShow,string note){
		
		textBox.text = note;
		noteState = showNotificationStates.workind;
		yield return new WaitForSeconds(timeToWork);
		noteState = showNotificationStates.makeNotVisible;
		
		
		MyMath.HidePanel (NotificationPanel.transform, timeToHideShow);
		yield return new WaitForSeconds(timeToHideShow);
		noteState = showNotificationStates.notWorking;
		NotificationPanel.gameObject.SetActive (false);
	}
	
	/// <summary>
	/// Ends any top notification at once. HidePanel disables the colliders, and the panel is
	/// deactivated in the same call, so the 0.1 s fade is not seen.
	/// </summary>
	public void HideUpNotification(){
		StopAllCoroutines ();
		noteState = showNotificationStates.notWorking;
		MyMath.killAllTweens (NotificationPanel.transform);
		MyMath.HidePanel (NotificationPanel.transform, 0.1f);
		NotificationPanel.gameObject.SetActive (false);
		
	}


	/// <summary>
	/// Fades the centre text in to its own colour, then shows each string in turn, starting at
	/// index 0.
	/// </summary>
	public void centerTextNotification (List<string> text, float time){
		MyMath.killAllTweens (TextCenter.transform);
		MyMath.ShowOwnColorPanel (TextCenter.transform, 0.2f);

		MakeCenterTextNotification (0, text, time);



	}

	/// <summary>
	/// Each step clears the top panel, resets the scale to 0 and tweens it to 1.5 over time
	/// seconds. The completion callback then recurses with the next index. Example: three strings
	/// with time 1 give three 1-second pops, then a 0.5 s fade-out after the last. The list must be
	/// non-empty, since text[id] is read before any count check.
	/// </summary>
	void MakeCenterTextNotification(int id, List<string> text, float time){
		HideUpNotification ();
		TextCenter.transform.localScale = new Vector3 (0, 0, 0);
		TextCenter.text = text [id];

		GoTweenConfig conf = new GoTweenConfig ().scale (1.5f).onComplete (delegate {
			id++;
			if(id<text.Count){
				MakeCenterTextNotification ( id,  text,  time);
			}else{
				MyMath.HidePanelOwnColor (TextCenter.transform, 0.5f);
			}

		});
		if (MusicByType.currentMusicByType != null) {
			MusicByType.currentMusicByType.Play(MusicByType.musicTypes.warning);
		}

		conf.easeType = GoEaseType.Linear;
		Go.to (TextCenter.transform, time, conf);


	}



	/// <summary>
	/// Fades the centre image in, then plays GameStartSprites from index 0.
	/// </summary>
	private void canterStartImageNotification (float time){
		MyMath.killAllTweens (CenterImage.transform);
		MyMath.ShowOwnColorPanel (CenterImage.transform, 0.2f);


		MakeGameStartNotification (0,  time);
		
	
		
		}

	/// <summary>
	/// One countdown step: the image is sized to the sprite's pixel rect and scaled from 0 to 1
	/// over time seconds, and the completion callback moves to the next sprite. After the last
	/// sprite, the same callback starts the own-colour fade and deactivates the image.
	/// GameStartSprites must hold at least one sprite.
	/// </summary>
	void MakeGameStartNotification(int id, float time){
		HideUpNotification ();
		CenterImage.gameObject.SetActive (true);
		CenterImage.rectTransform.localScale = new Vector3 (0, 0, 0);
		CenterImage.rectTransform.sizeDelta= new Vector2 (GameStartSprites[id].rect.width, GameStartSprites[id].rect.height);
		
		CenterImage.sprite = GameStartSprites [id];
		
		GoTweenConfig conf = new GoTweenConfig ().scale (1.0f).onComplete (delegate {
			id++;
			if(id<GameStartSprites.Count){
				MakeGameStartNotification ( id,  time);
			}else{
				MyMath.HidePanelOwnColor (CenterImage.transform, 0.5f);
				CenterImage.gameObject.SetActive (false);
			}
			
		});
		
	
			if (MusicByType.currentMusicByType != null) {
				// Indices 0 to 3 pick the three, two, one and go sounds; any later index plays
				// none of them. The warning sound follows on every step.
				switch(id){
				case 0:
					MusicByType.currentMusicByType.Play(MusicByType.musicTypes.three);
					break;
				case 1:
					MusicByType.currentMusicByType.Play(MusicByType.musicTypes.two);
					break;
				case 2:
					MusicByType.currentMusicByType.Play(MusicByType.musicTypes.one);
					break;
				case 3:
					MusicByType.currentMusicByType.Play(MusicByType.musicTypes.go);
					break;
				}
				MusicByType.currentMusicByType.Play(MusicByType.musicTypes.warning);


			}


		conf.easeType = GoEaseType.Linear;
		Go.to (CenterImage.transform, time, conf);
		
		
	}

	/// <summary>
	/// Pops the image to 1.5 and then shrinks it to 0 over 0.3 s. An unmatched type leaves sprite null,
	/// so only the activation and fade-in happen.
	/// </summary>
	void TunnelCenterImageNotification (float time, centerNoteImageType type){
		CenterImage.gameObject.SetActive (true);
		MyMath.ShowOwnColorPanel (CenterImage.transform, 0.2f);
		CenterImage.rectTransform.localScale = new Vector3 (0, 0, 0);
		Sprite sprite = null;
		switch (type) {
		case centerNoteImageType.tunnel:
			sprite=SmallTunnelNotification;
			break;
		case centerNoteImageType.monster:
			sprite=MonsterNotification;
			break;
		default:
			break;
		}


		if (sprite != null) {
			// Sizing to the sprite's pixel rect shows it at native size at scale 1. The whole pop
			// lasts time plus 0.3 seconds.
			CenterImage.rectTransform.sizeDelta = new Vector2 (sprite.rect.width, sprite.rect.height);
		
			CenterImage.sprite = sprite;

			GoTweenConfig conf = new GoTweenConfig ().scale (1.5f).onComplete (delegate {
				
				GoTweenConfig shrinkConf = new GoTweenConfig ().scale (0.0f).onComplete (delegate {
					
					MyMath.HidePanelOwnColor (CenterImage.transform, 0.5f);
					CenterImage.gameObject.SetActive (false);
				});
				shrinkConf.easeType = GoEaseType.BackOut;
				Go.to (CenterImage.transform, 0.3f, shrinkConf);
				
			});
			if (MusicByType.currentMusicByType != null) {
				MusicByType.currentMusicByType.Play (MusicByType.musicTypes.warning);
			}
			conf.easeType = GoEaseType.BackOut;
			Go.to (CenterImage.transform, time, conf);
		}
		
		
	}


	/// <summary>
	/// Every view whose type matches is started, so duplicate entries all fly, and no match does
	/// nothing. Each matching panel needs an UpFly component.
	/// </summary>
	void MakeFlyNotification (Vector3 position, flyNotificationTypes type){
		foreach (FlyNotificationViews view in flyNotifications) {
			if(view.type==type){
				UpFly upFly= view.panel.GetComponent<UpFly>();
				upFly.StartPanel(position);
			}
		}
	}

	/// <summary>
	/// Disables the component and drops all subscriptions through OnDestroy. When Unity later calls
	/// OnDestroy again, removing handlers that are no longer attached has no effect.
	/// </summary>
	public void OffNotifications(){
		enabled = false;
		OnDestroy ();
	}
	
	private void OnDestroy(){
		if (mainFlowController != null) {
			mainFlowController.simpleNotification -= makeNotification;
			mainFlowController.centerTextNotification -= centerTextNotification;
			mainFlowController.simpleNotificationWithType -= makeNotificationWithType;
			mainFlowController.flyNotification -= MakeFlyNotification;
			mainFlowController.offNotifications -= OffNotifications;
			mainFlowController.startCenterNotification -= canterStartImageNotification;
			mainFlowController.criticalDamageNotification-=CriticalDrillState;
			mainFlowController.landingNotification-=Landing;
			mainFlowController.centerImageNotification-=TunnelCenterImageNotification;
		}
	}


	/// <summary>
	/// While canMakeCriticalNotification holds, b switches the blinking critical-damage image on or
	/// off. Once Landing clears the flag, nothing in this class sets it back, so later calls are
	/// ignored.
	/// </summary>
	void CriticalDrillState(bool b){

		if (canMakeCriticalNotification) {
						if (b) {
								CriticalDamage.On ();
						} else {
								CriticalDamage.Off ();
						}
				} 

	}

	/// <summary>
	/// Turns the critical-damage image off for good and uses b to switch the parking-area image.
	/// </summary>
	void Landing(bool b){
		canMakeCriticalNotification = false;

		CriticalDamage.Off ();

		if (b) {
			ParkingArea.On();
		} else {
			ParkingArea.Off();
		}

	}
	


}
