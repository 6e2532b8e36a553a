// Stand-in for the Unity engine: Camera, RenderSettings, Screen, RectTransform, written from the game's callers; no renderer.
namespace UnityEngine
{

	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, depth, orthographicSize = 5;
		public bool orthographic;
		public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0.02f);
		float? customAspect;
		Matrix4x4? customProjection;

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (var c in FindObjectsOfType<Camera>())
					if (c != null && c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		public float aspect { get => customAspect ?? (float)Screen.width / Screen.height; set => customAspect = value; }
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;

		// Computed from fieldOfView, aspect and the clip planes (OpenGL convention) unless one was set.
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (customProjection.HasValue) return customProjection.Value;
				var m = new Matrix4x4();
				float n = nearClipPlane, f = farClipPlane;
				if (orthographic)
				{
					m[0, 0] = 1 / (orthographicSize * aspect); m[1, 1] = 1 / orthographicSize;
					m[2, 2] = -2 / (f - n); m[2, 3] = -(f + n) / (f - n); m[3, 3] = 1;
				}
				else
				{
					float t = 1 / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
					m[0, 0] = t / aspect; m[1, 1] = t;
					m[2, 2] = -(f + n) / (f - n); m[2, 3] = -2 * f * n / (f - n); m[3, 2] = -1;
				}
				return m;
			}
			set => customProjection = value;
		}

		// x, y in 0..1 across the view; z is the distance along the camera's forward.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Matrix4x4 p = projectionMatrix;
			float[] v = { c.x, c.y, -c.z, 1 }, clip = new float[4];
			for (int r = 0; r < 4; r++) for (int k = 0; k < 4; k++) clip[r] += p[r, k] * v[k];
			return new Vector3((clip[0] / clip[3] + 1) * 0.5f, (clip[1] / clip[3] + 1) * 0.5f, c.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}

		// The inverse of WorldToViewportPoint for projections whose last row is (0, 0, p32, p33).
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Matrix4x4 p = projectionMatrix;
			float cz = -position.z, w = p[3, 2] * cz + p[3, 3];
			float x = ((position.x * 2 - 1) * w - p[0, 2] * cz - p[0, 3]) / p[0, 0];
			float y = ((position.y * 2 - 1) * w - p[1, 2] * cz - p[1, 3]) / p[1, 1];
			return transform.position + transform.rotation * new Vector3(x, y, position.z);
		}
	}

	public static class RenderSettings
	{
		public static bool fog;
		public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1);
		public static float fogStartDistance, fogEndDistance = 300, fogDensity = 0.01f;
		public static Material skybox;
	}


	// A landscape phone screen; the host may change the size.
	public static class Screen
	{
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
	}

	// A UI transform; anchors are taken as the parent's pivot, so anchoredPosition is the local x, y.
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100, 100), pivot = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
		public RectTransform() { }
		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
		public Vector2 anchoredPosition
		{
			get => new Vector2(localPosition.x, localPosition.y);
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}
	}
}
