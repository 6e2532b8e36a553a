using UnityEngine;

/// <summary>
/// One tunnel piece. Its pivot sits at the middle, so the start lies half a length behind it and
/// the end half a length ahead of it along forward.
/// </summary>
public class Tunnel : MonoBehaviour {
	public float TunnelLength;
	public float TunnelR;
	public float DrillAreaRadius;
	public float DrillAreaLength;
	public float CameraAreaRadius;
	public bool ObjectCreateRadiusSquare;
	public float SquareCreateHalfLength;
	public float SquareCreateHalfHight;
	public Transform playerPoint;
	public Transform playerDrillPoint;
	[System.NonSerialized]
	public MainPathController.TunnelSet mySet;
	/// <summary>
	/// Path distance at the start of this tunnel.
	/// </summary>
	[System.NonSerialized]
	public float startPointCoordinate;
	[System.NonSerialized]
	public GameObject betweenTunnels;

	public Vector3 startPoint{
		get { return transform.position - transform.forward * TunnelLength * 0.5f; }
	}

	public void SetTunelByStartPoint(Vector3 point){
		transform.position = point + transform.forward * TunnelLength * 0.5f;
	}

	/// <summary>
	/// The end of this tunnel, where the next one is set to start.
	/// </summary>
	public Vector3 CalculateTunelEndPoint(Tunnel next){
		return transform.position + transform.forward * TunnelLength * 0.5f;
	}

	public void SetStartPointCoordinate(Tunnel previous){
		startPointCoordinate = previous.startPointCoordinate + previous.TunnelLength;
	}
}
