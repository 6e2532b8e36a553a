/*
 * Each frame, hides the renderer while the Aim point lies inside the viewport of any listed
 * camera, and shows it otherwise. It then places the arrow on a circle of the given radius around
 * a point distanseToVirtualPlane ahead of myPosition, turned toward Aim's offset within the
 * arrow's up/right plane.
 */
using UnityEngine;

public class Arrow : MonoBehaviour
{
    public Camera[] cameras;
    public float distanseToVirtualPlane=0.1f;
    public float radius = 0.1f;
    public Transform Aim;
    public Transform myPosition;
    Renderer myRenderer;
    Vector3 centerPoint;
    void Start()
    {
        myRenderer = GetComponent<Renderer>();
    }
    void Update()
    {
        ChecKUpdate();
    }

    public void ChecKUpdate()
    {
        bool renderMe = true;
        foreach (Camera camera in cameras)
        {
            Vector3 screenPoint = camera.WorldToViewportPoint(Aim.transform.position);
            // Viewport x and y run from 0 to 1 across the screen; z > 0 means the point is in
            // front of the camera, so a point behind it does not count as visible.
            if (screenPoint.z > 0 && screenPoint.x >= 0 && screenPoint.x <= 1 && screenPoint.y >= 0 && screenPoint.y <= 1)
            {
                renderMe = false;
            }
        }
        if (renderMe)
        {
            // The enabled flag is written only when it differs from the wanted state.
            if (!myRenderer.enabled)
            {
                myRenderer.enabled = true;
            }
        }
        else
        {
            if (myRenderer.enabled)
            {
                myRenderer.enabled = false;
            }
        }

        centerPoint = myPosition.position + myPosition.transform.forward * distanseToVirtualPlane;
        Vector3 target = Aim.position - centerPoint;
        // Keeping only the up and right components puts the direction in the arrow's own plane; if
        // Aim lies straight along transform.forward the sum is zero, normalized gives zero, and
        // the arrow sits on centerPoint.
        Vector3 vectorUpTarget = Vector3.Project(target, transform.up);
        Vector3 vectorRightTarget = Vector3.Project(target, transform.right);
        Vector3 directionToTargetOfArrow = (vectorUpTarget + vectorRightTarget).normalized;
        transform.position = centerPoint + directionToTargetOfArrow * radius;
        transform.rotation = Quaternion.LookRotation(myPosition.transform.forward);
        // The up vector is the target direction rotated -90 degrees about myPosition's forward
        // axis, so the arrow's roll follows where the target lies.
        transform.rotation = Quaternion.LookRotation(-myPosition.transform.forward, Quaternion.AngleAxis(-90, myPosition.transform.forward) * directionToTargetOfArrow);
    }
}
