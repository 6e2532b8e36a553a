/*
 * Moves this object and the drill together toward an ObjectInPath each time RefreshPosition is
 * called; there is no Update here, so the call comes from outside. Speed scales with the gap to
 * the target. After CanRotate, the object also turns toward the target. OffSpeed replaces the
 * distance rule with a Go tween that takes speed to zero.
 */
using UnityEngine;

public class ObjectFolower : MonoBehaviour {

	public ObjectInPath objectThatIFolow;
	public Transform drill;
	public float distance;



	private float backKoef;
	private bool canRotate;
	

	public float rotationSpeed;

	private float criticalAngle;
	private float lastAngle;

	public float speed{
		get;
		set;
	}



	// Use this for initialization
	void Start () {
		backKoef = 100;
	}


	bool calculateSpeedByDistance = true;


	public void CanRotate(){
		canRotate = true;

	}
	

	public void RefreshPosition () {
		Vector3 directionToObject = (objectThatIFolow.transform.position - transform.position).normalized;


		if (calculateSpeedByDistance) {
			// Speed is the target's speed times gap / distance. Example: 20 units away, with
			// distance 10 and target speed 5, gives 10, so the follower closes in; at exactly
			// distance it matches the target. distance must be non-zero.
			speed = (objectThatIFolow.transform.position - transform.position).magnitude / distance * objectThatIFolow.speed;
		}



		drill.position += speed * Time.deltaTime * directionToObject;
		transform.position += speed * Time.deltaTime * directionToObject;

		if (canRotate) {
			float currentAngle = Vector3.Angle (transform.forward, objectThatIFolow.transform.forward);


		

			float speedCoef = Mathf.Abs(-currentAngle*currentAngle + currentAngle* (Mathf.Max(currentAngle, objectThatIFolow.criticalAngle)*1.01f) ) / Mathf.Pow((objectThatIFolow.criticalAngle/2),2);
			speedCoef = Mathf.Max(0.1f,Mathf.Min(0.8f,speedCoef));


			// Slerp with t = Time.deltaTime covers a small share of the remaining turn each frame,
			// so the turn slows as it nears the target direction.
			transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation(objectThatIFolow.transform.position - transform.position), Time.deltaTime );


			

			lastAngle=currentAngle;
		}
	
	}


	public void OffSpeed(float time){
		calculateSpeedByDistance = false;
		
		
		// "speed" names the auto-property, which the tween sets each frame to ramp it linearly to
		// 0.
		GoTweenConfig conf = new GoTweenConfig ().floatProp ("speed", 0f);
		conf.easeType=GoEaseType.Linear;
		Go.to (this, time, conf);
		
	}

}
