using UnityEngine;
using System;

/// <summary>
/// Base of the gaze markers. Every event starts with an empty delegate, so invoking it with no
/// subscribers never throws. time is how many seconds the gaze takes to fill the marker.
/// </summary>
public abstract class Marker : MonoBehaviour {
	public Action markerAction = delegate() {
	};
	public Action markerIn = delegate() {
	};
	public Action markerOut = delegate() {
	};
	public float time = 1;
	public bool doesNotWork;
	public bool doesNotFillMarker;

	/// <summary>
	/// Puts the marker back to its unfilled state; each kind of marker says what that means.
	/// </summary>
	public virtual void Refresh(){
	}
}
