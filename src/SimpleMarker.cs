/*
 * Gaze marker that fills a child ScrollImageSimple while a collider tagged Eyes stays in its
 * trigger. The fill rises by deltaTime/time each frame, drains at the same rate, and fires
 * markerAction on reaching 1. Without such a child the action fires at once on entry.
 */
using UnityEngine;
using System.Collections;

public class SimpleMarker : Marker {
	public bool watched;
	public bool stopAtTheEnd;
	bool firstActionAtTheEnd;
	ScrollImageSimple srsi;
	public bool loop;
	public float dist;
	bool collide;
	
	void Start () {
		firstActionAtTheEnd=true;
		srsi=GetComponentInChildren<ScrollImageSimple>();
		if(srsi!=null){
		// After the action the component turns off unless loop is set. The fill restarts from 0,
		// or with stopAtTheEnd stays full and cannot fire again until the gaze exits.
		markerAction+=()=>{
			if(!loop)
				enabled=false;
			if(!stopAtTheEnd)
				srsi.range=0f;
			else
				firstActionAtTheEnd=false;

		};}
		else{
			markerAction+=()=>{
				if(!loop)
					enabled=false;
			};
		}
	}

	/// <summary>
	/// Resets only when a fill image exists.
	/// </summary>
	public override void Refresh(){
		if(srsi!=null){
		watched=false;
		srsi.range=0f; 
		firstActionAtTheEnd=true;
		doesNotWork=false;
		}
	}

	void Update () {
		if(srsi!=null){
		if(watched)
			{srsi.range=Mathf.Min(1,Time.deltaTime/time+srsi.range);
			if(srsi.range==1 && firstActionAtTheEnd){
					if(!doesNotWork)
					markerAction();
				}
			}
		else
			srsi.range=Mathf.Max(0,-Time.deltaTime/time+srsi.range);
		}
	}
	void OnTriggerEnter(Collider col){
		if(dist==0){
			if(col.tag=="Eyes"){
				markerIn();
				watched=true;
				if(srsi==null)
					if(markerAction!=null)
					if(!doesNotWork)
					markerAction();
				collide=true;
			}
		}else if(col.tag=="Eyes"){
			if(!collide)
				markerIn();
			collide=true;
			// With dist set, the gaze must be nearer than dist. Otherwise the check repeats every
			// 0.2 s while inside, and markerIn has fired once on entry.
			if(dist>Vector3.Distance(transform.position,col.transform.position)){
				watched=true;
				if(srsi==null)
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


	

}
