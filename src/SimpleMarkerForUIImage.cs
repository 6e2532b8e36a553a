/*
 * The same gaze-and-fill marker as SimpleMarker, but the fill is a UI Image's fillAmount and
 * doesNotFillMarker can pause it. It adds a button sound to every action and, with
 * ButtonInAnimation, a scale effect and sound on each markerIn. Subclasses hook in through
 * AfterStart.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SimpleMarkerForUIImage : Marker {
	public bool watched;
	public bool stopAtTheEnd;
	protected bool firstActionAtTheEnd;
	public Image image;
	public bool loop;
	public float dist;
	protected bool collide;
	public bool ButtonInAnimation=true;

	void Start () {
		firstActionAtTheEnd=true;
		if(image!=null){
			markerAction+=()=>{
			if(!loop)
				enabled=false;
			if(!stopAtTheEnd)
				image.fillAmount=0f;
			else
				firstActionAtTheEnd=false;
			
		};}
		else{
			markerAction+=()=>{
				if(!loop)
					enabled=false;
			};
		}

		markerAction+=()=>{
			if(MusicByType.currentMusicByType!=null)
			MusicByType.currentMusicByType.Play(MusicByType.musicTypes.buttonPlay);
		};
		
		// Runs after the base handlers are added, so a subclass's markerAction handlers run after
		// them.
		AfterStart();

		if(ButtonInAnimation)
			markerIn+=EffectWhenIn;

	}

	protected virtual void AfterStart(){
		
	}
	
	/// <summary>
	/// Also re-enables the component, which the action turns off when loop is false.
	/// </summary>
	public override void Refresh(){
		if(image!=null){
			watched=false;
			image.fillAmount=0f; 
			firstActionAtTheEnd=true;
			doesNotWork=false;
			enabled=true;
		}
	}
	
	void Update () {
		if(image!=null && !doesNotFillMarker){
			if(watched)
			{image.fillAmount=Mathf.Min(1,Time.deltaTime/time+image.fillAmount);
				if(image.fillAmount==1 && firstActionAtTheEnd){
					if(!doesNotWork)
						markerAction();
				}
			}
			else
				image.fillAmount=Mathf.Max(0,-Time.deltaTime/time+image.fillAmount);
		}
	}
	void OnTriggerEnter(Collider col){
		if(dist==0){
			if(col.tag=="Eyes"){
				markerIn();
				watched=true;
				if(image==null)
					if(markerAction!=null)
					if(!doesNotWork)
					markerAction();
				collide=true;
			}
		}else if(col.tag=="Eyes"){
			
			
			
			// Unlike SimpleMarker, markerIn fires only once the gaze is within dist. Until then
			// the check repeats every 0.2 s while collide stays set.
			collide=true;
			if(dist>Vector3.Distance(transform.position,col.transform.position)){
				markerIn();
				watched=true;
				if(image==null)
					if(markerAction!=null)
					if(!doesNotWork)
					markerAction();
			}else
				StartCoroutine(checkIfTrigger(col));
		}
	}
	
	IEnumerator checkIfTrigger(Collider col){
		yield return new WaitForSeconds(0.2f);
		if(collide){
			OnTriggerEnter(col);
		}
		
	}
	
	void OnTriggerExit(Collider col){
		if(col.tag=="Eyes"){
			firstActionAtTheEnd=true;
			collide=false;
			markerOut();
			watched=false;
		}
	}

	void OnDestroy(){
		// Removes the handler added in Start so the delegate keeps no reference to this destroyed
		// marker.
		markerIn-=EffectWhenIn;
	}
	
	void EffectWhenIn(){
	MyMath.SmaleScaleAnimation(transform,1.2f);

		if(MusicByType.currentMusicByType!=null)
			MusicByType.currentMusicByType.Play(MusicByType.musicTypes.buttonIn);
	}
}
