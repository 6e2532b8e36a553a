/*
 * Limits a gaze marker on a UI map so it only reacts while its marker image lies inside the
 * vertical band of a panel. With justOneCanWork it also lets just one marker act at a time through
 * a static flag shared by all instances, taken on a hit and released when the action runs, the
 * gaze leaves or the marker is disabled.
 */
using UnityEngine;
using System.Collections;

public class MarkerForUIMap : SimpleMarkerForUIImage {
	public RectTransform panel;
	public RectTransform markerImage;
	public Vector2 HightRange;
	public bool justOneCanWork;
	static bool justOneMarker=false;
	bool holdsJustOneMarker;

	protected override void AfterStart() {
		// The band is the panel's center y plus or minus half its rect height; for example, center
		// 300 and height 200 give 200 to 400.
		HightRange.x = panel.position.y - panel.rect.height*0.5f;
		HightRange.y = panel.position.y + panel.rect.height*0.5f;
		
		markerAction+=()=>{ justOneMarker=holdsJustOneMarker=false;};
		
	}
	void OnTriggerEnter(Collider col){
		// justOne blocks entry only when justOneCanWork is set and some marker holds the shared
		// flag.
		bool justOne=false;
		if(justOneCanWork){
			justOne=justOneMarker;
		}
		if(markerImage.position.y>HightRange.x){
			if(markerImage.position.y<HightRange.y && !justOne){
		if(dist==0){
			if(col.tag=="Eyes"){
				markerIn();
				justOneMarker=holdsJustOneMarker=true;
				watched=true;
				if(image==null)
					if(markerAction!=null)
					if(!doesNotWork)
					markerAction();
				collide=true;
			}
		}else if(col.tag=="Eyes"){
					if(!collide)
						markerIn();
					collide=true;
				
					if(dist>Vector3.Distance(transform.position,col.transform.position)){
						justOneMarker=holdsJustOneMarker=true;
						watched=true;
						if(image==null)
						if(markerAction!=null)
							if(!doesNotWork)
							markerAction();
					}else
						StartCoroutine(checkIfTrigger(col));
		}
			}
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
			// Leaving also releases the shared flag, if this marker took it.
			if(holdsJustOneMarker)
				justOneMarker=holdsJustOneMarker=false;
		}
	}

	// A marker switched off or destroyed while it holds the shared flag releases it.
	void OnDisable(){
		if(holdsJustOneMarker)
			justOneMarker=holdsJustOneMarker=false;
	}
	
}
