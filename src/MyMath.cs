/*
 * Static helpers that measure a point against an infinite line, and that fade or pop UI
 * hierarchies with Go tweens. The fade helpers walk the active MaskableGraphics and Colliders
 * under a transform and skip those tagged DontChangeColorUI. Hiding disables colliders at once.
 * Showing re-enables them only from a tween's completion callback, so input returns once the
 * fade-in ends. Callers such as NotificationController run killAllTweens before a new show or
 * hide, so older colour tweens on the same graphics stop.
 */
using UnityEngine;

public class MyMath   {


	/// <summary>
	/// Uses Pythagoras: the along-line part of (lineP1 - point) is taken out of its full length.
	/// Example: for the line (0,0,0)-(1,0,0) and the point (3,4,0), the projection length is 3 and
	/// the hypotenuse is 5, so the result is sqrt(25-9) = 4. The line is infinite, so points beyond
	/// either end still get their perpendicular distance.
	/// </summary>
	public static float DistanceToLine(Vector3 lineP1,Vector3 lineP2, Vector3 point){

		Vector3 ray1P1=lineP1- lineP2;
		
		Vector3 ProjRay1P1=Vector3.Project(lineP1- point,ray1P1);
		
		float firstRayMagnitude= ProjRay1P1.magnitude;
		
		float hip=Vector3.Distance(lineP1,point);
		
		
		// Rounding can make the difference slightly negative for points on the line, so it is
		// clamped at 0 before Sqrt.
		return Mathf.Sqrt( Mathf.Max(0, hip*hip-firstRayMagnitude*firstRayMagnitude));


	}

	/// <summary>
	/// Returns the foot of the perpendicular from point onto the infinite line. With the numbers
	/// above, (0,0,0) - (-3,0,0) gives (3,0,0), which lies outside the segment.
	/// </summary>
	public static Vector3 ProjPointInline(Vector3 lineP1,Vector3 lineP2, Vector3 point){

		Vector3 ray1P1=lineP1- lineP2;
		
		Vector3 ProjRay1P1=Vector3.Project(lineP1- point,ray1P1);

		return lineP1-ProjRay1P1;
		
	}


	/// <summary>
	/// GetComponentsInChildren without arguments includes ob itself but skips inactive objects, so
	/// tweens on graphics under an inactive parent are not killed.
	/// </summary>
	public static void  killAllTweens(Transform ob){

		foreach(UnityEngine.UI.MaskableGraphic graph in ob.GetComponentsInChildren<UnityEngine.UI.MaskableGraphic>()){
			if(graph.tag!="DontChangeColorUI"){
			Go.killAllTweensWithTarget (graph);
			}
			
		}
		
	}

	/// <summary>
	/// One config is shared by every tween, so each graphic ends at clearColor's RGB with alpha 0
	/// rather than at its own colour. Colliders are disabled immediately, not after the fade.
	/// </summary>
	public static void HidePanel(Transform ob,float time, Color clearColor){
		GoTweenConfig conf= new GoTweenConfig ().colorProp ("color", new Color (clearColor.r, clearColor.g, clearColor.b, 0f));
		conf.easeType=GoEaseType.Linear;
		
		foreach(UnityEngine.UI.MaskableGraphic graph in ob.GetComponentsInChildren<UnityEngine.UI.MaskableGraphic>()){
			if(graph.tag!="DontChangeColorUI"){
				Go.to (graph, time, conf);
			}
			
		}

		foreach(Collider col in ob.GetComponentsInChildren<Collider>()){
			if(col.tag!="DontChangeColorUI"){
				col.enabled=false;
			}
			
		}



	}

	/// <summary>
	/// Same as the overload above, with transparent black as the target.
	/// </summary>
	public static void HidePanel(Transform ob,float time){
		GoTweenConfig conf= new GoTweenConfig ().colorProp ("color", new Color (0f, 0f, 0f, 0f));
		conf.easeType=GoEaseType.Linear;
		
		foreach(UnityEngine.UI.MaskableGraphic graph in ob.GetComponentsInChildren<UnityEngine.UI.MaskableGraphic>()){
			if(graph.tag!="DontChangeColorUI"){
				Go.to (graph, time, conf);
			}
			
		}
		
		foreach(Collider col in ob.GetComponentsInChildren<Collider>()){
			if(col.tag!="DontChangeColorUI"){
				col.enabled=false;
			}
			
		}
		
		
		
	}


	/// <summary>
	/// The shared config carries the callback that re-enables colliders, so they stay off until the
	/// fade-in completes.
	/// </summary>
	public static void ShowPanel(Transform ob,float time, Color clearColor){
		GoTweenConfig conf= new GoTweenConfig ().colorProp ("color", new Color (clearColor.r, clearColor.g, clearColor.b, 1f)).onComplete(delegate {
			foreach(Collider col in ob.GetComponentsInChildren<Collider>()){

				if(col.tag!="DontChangeColorUI"){
					col.enabled=true;
				}


		}});
		conf.easeType=GoEaseType.Linear;

		
		foreach(UnityEngine.UI.MaskableGraphic graph in ob.GetComponentsInChildren<UnityEngine.UI.MaskableGraphic>()){
			if(graph.tag!="DontChangeColorUI"){
				Go.to (graph, time, conf);
			}
			
		}
		
	}

	public static void ShowPanel(Transform ob,float time){
		// Opaque white, so each graphic's tint is replaced by white.
		ShowPanel (ob, time, new Color (1f, 1f, 1f, 1f));
		
	}


	/// <summary>
	/// Builds one config per graphic, so each keeps its current RGB and only its alpha falls to 0.
	/// </summary>
	public static void HidePanelOwnColor(Transform ob,float time){
		
		foreach(UnityEngine.UI.MaskableGraphic graph in ob.GetComponentsInChildren<UnityEngine.UI.MaskableGraphic>()){
			if(graph.tag!="DontChangeColorUI"){
				GoTweenConfig conf= new GoTweenConfig ().colorProp ("color", new Color (graph.color.r, graph.color.g, graph.color.b, 0f));
				conf.easeType=GoEaseType.Linear;
				Go.to (graph, time, conf);
			}
			
		}
		
		foreach(Collider col in ob.GetComponentsInChildren<Collider>()){
			if(col.tag!="DontChangeColorUI"){
				col.enabled=false;
			}
			
		}
		
		
		
	}


	/// <summary>
	/// count marks the first eligible graphic. Only that graphic's tween carries the callback that
	/// re-enables the colliders, so they come back once, when that tween ends. With no eligible
	/// graphic, the colliders keep their current state.
	/// </summary>
	public static void ShowOwnColorPanel(Transform ob,float time){
		int count = 0;
		foreach(UnityEngine.UI.MaskableGraphic graph in ob.GetComponentsInChildren<UnityEngine.UI.MaskableGraphic>()){
			if(graph.tag!="DontChangeColorUI"){
				GoTweenConfig conf;
				if(count==0){
				conf= new GoTweenConfig ().colorProp ("color", new Color (graph.color.r, graph.color.g, graph.color.b, 1f)).onComplete(delegate {
						foreach(Collider col in ob.GetComponentsInChildren<Collider>()){
							
							if(col.tag!="DontChangeColorUI"){
								col.enabled=true;
							}
							
							
						}});
				}else{
					conf= new GoTweenConfig ().colorProp ("color", new Color (graph.color.r, graph.color.g, graph.color.b, 1f));
				}
				conf.easeType=GoEaseType.Linear;
				Go.to (graph, time, conf);
				count++;
			}
			
		}

		

	}



	/// <summary>
	/// Pops the transform to scaleFactor over 0.2 s with BackIn easing, then settles it back to
	/// scale 1 over 0.4 s. Earlier tweens on the transform are killed first, so repeated calls
	/// restart from the current scale. A null transform does nothing.
	/// </summary>
	public static void SmaleScaleAnimation(Transform scaleObjTransform,float scaleFactor){
		if (scaleObjTransform != null) {


		
		Go.killAllTweensWithTarget (scaleObjTransform);
			GoTweenConfig conf = new GoTweenConfig ().scale (scaleFactor).onComplete(delegate {

				GoTweenConfig settleConf = new GoTweenConfig ().scale (1);
				settleConf.easeType=GoEaseType.Linear;
				Go.to (scaleObjTransform, 0.4f, settleConf);
				
			});
				conf.easeType=GoEaseType.BackIn;
				Go.to (scaleObjTransform, 0.2f, conf);

		}

	}






}
