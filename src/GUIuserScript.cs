/*
 * Empty MonoBehaviour whose Start and Update methods do nothing.
 */
using UnityEngine;

public class GUIuserScript : MonoBehaviour {
	
	void Start () {
	}
	
	void Update () {
	}
}
