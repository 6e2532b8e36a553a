// Stand-in for the VR SDK's VRCamera: the head-tracked camera component on the camera head object; the host moves its transform.
using UnityEngine;

public class VRCamera : MonoBehaviour
{
}
