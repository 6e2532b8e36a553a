/*
 * Each time the object is enabled, it deactivates itself after time seconds.
 */
using UnityEngine;
using System.Collections;

public class OffObjectAfterTime : MonoBehaviour {


	public float time;

	void OnEnable () {
		StartCoroutine (OffObject ());

	}

	IEnumerator OffObject(){
		yield return new WaitForSeconds (time);
		gameObject.SetActive (false);

	}


}
