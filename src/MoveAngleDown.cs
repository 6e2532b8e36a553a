/*
 * After 0.3 s, copies rightTransform's rotation onto this object, then tilts it angle degrees
 * about that rotation's local X axis.
 */
using UnityEngine;
using System.Collections;

public class MoveAngleDown : MonoBehaviour {

	public Transform rightTransform;
	public float angle;

	void Start () {


		StartCoroutine (AndgleRotate());
		
		
	}


	IEnumerator AndgleRotate(){

		yield return new WaitForSeconds (0.3f);
		transform.rotation =  rightTransform.rotation * Quaternion.Euler (angle, 0, 0);

	}

}
