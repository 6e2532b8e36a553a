/*
 * Sets the main camera's projection to an off-center perspective frustum built from four plane
 * extents, left, right, bottom and top, at the near plane. ExecuteInEditMode lets the update run
 * in the editor as well as in play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraMove : MonoBehaviour {

    public Camera cam;

    public float left = -0.2f;
    public float right = 0.2f;
    public float top = 0.2f;
    public float bottom = -0.2f;

   

    void LateUpdate()
    {
		Camera cam= Camera.main;
        // The near and far distances come from the camera itself, so only the side extents are set
        // here.
        Matrix4x4 m = PerspectiveOffCenter(left, right, bottom, top, cam.nearClipPlane, cam.farClipPlane);
        cam.projectionMatrix = m;
    }


    static Matrix4x4 PerspectiveOffCenter(float left, float right, float bottom, float top, float near, float far)
    {
        float x = (2.0f * near) / (right - left);
        float y = (2.0f * near) / (top - bottom);
        // For the default ±0.2 extents, a and b are zero, which gives a centered frustum. With
        // right 0.4 and left -0.2, a is 0.2 / 0.6 ≈ 0.33, which skews the view toward the right.
        float a = (right + left) / (right - left);
        float b = (top + bottom) / (top - bottom);
        float c = -(far + near) / (far - near);
        float d = -(2.0f * far * near) / (far - near);
        float e = -1.0f;
        Matrix4x4 m;
        m = new Matrix4x4();
        m[0, 0] = x;  m[0, 1] = 0;  m[0, 2] = a;  m[0, 3] = 0;
        m[1, 0] = 0;  m[1, 1] = y;  m[1, 2] = b;  m[1, 3] = 0;
        m[2, 0] = 0;  m[2, 1] = 0;  m[2, 2] = c;  m[2, 3] = d;
        m[3, 0] = 0;  m[3, 1] = 0;  m[3, 2] = e;  m[3, 3] = 0;
        return m;
    }
}
