using UnityEngine;

/// <summary>
/// Turns the object each frame so its forward axis points away from the camera.
/// </summary>
public class LoakAtCamera : MonoBehaviour {
    Transform camera;

	// Use this for initialization
	void Start () 
    {
        // Uses the first VRCamera found in the scene.
        camera = FindObjectOfType<VRCamera>().transform;
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (camera != null)
        {
            transform.rotation = Quaternion.LookRotation(-camera.transform.position + transform.position, Vector3.up);
        }
	}
}
