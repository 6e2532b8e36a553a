// Stand-in for the Unity engine: Renderer, Material, Shader, Mesh, MeshFilter, Texture, Sprite, written from the game's callers; no renderer.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		Material own; // this renderer's own instance, made on the first read of material

		public Material material
		{
			get
			{
				if (own == null || own != sharedMaterial)
				{
					own = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
					own.name = (sharedMaterial != null ? sharedMaterial.name : "Default-Material") + " (Instance)";
					sharedMaterial = own;
				}
				return own;
			}
			set { sharedMaterial = own = value; }
		}
		internal override void OnCloned() { own = null; }
	}

	public class MeshRenderer : Renderer { }

	public class Shader : Object
	{
		/// <summary>
		/// Every call makes a new shader with the given name, even for a name no shader has,
		/// whereas Unity gives null for a shader it can't find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	// Keeps its properties by name; "_Color" is the main colour and "_MainTex" the main texture.
	public class Material : Object
	{
		public Shader shader;
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Material(Shader shader) { this.shader = shader; colors["_Color"] = Color.white; textures["_MainTex"] = null; }
		public Material(Material source)
		{
			name = source.name; shader = source.shader;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			textures = new Dictionary<string, Texture>(source.textures);
		}

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : default;
		public void SetColor(string name, Color value) { colors[name] = value; }
		public float GetFloat(string name) => floats.TryGetValue(name, out var f) ? f : 0;
		public void SetFloat(string name, float value) { floats[name] = value; }
		public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
		public void SetTexture(string name, Texture value) { textures[name] = value; }
	}

	public class Mesh : Object
	{
		/// <summary>
		/// These are plain arrays, so editing an element read from vertices changes the mesh.
		/// Unity's getters give copies that must be assigned back.
		/// </summary>
		public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];

		internal Mesh Copy() => new Mesh { name = name, vertices = (Vector3[])vertices.Clone(), normals = (Vector3[])normals.Clone(), uv = (Vector2[])uv.Clone(), triangles = (int[])triangles.Clone() };
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		Mesh own;
		// Reading mesh gives this filter its own copy of the shared mesh, as Unity does.
		public Mesh mesh
		{
			get
			{
				if (own == null || own != sharedMesh)
				{
					own = sharedMesh != null ? sharedMesh.Copy() : new Mesh();
					if (sharedMesh != null) own.name = sharedMesh.name + " Instance";
					sharedMesh = own;
				}
				return own;
			}
			set { sharedMesh = own = value; }
		}
		internal override void OnCloned() { own = null; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
		public void Apply() { }
	}

	public class Sprite : Object
	{
		public Rect rect { get; private set; }
		public Texture2D texture { get; private set; }
		/// <summary>
		/// The pivot argument is ignored and kept nowhere, unlike in Unity, where it becomes the
		/// sprite's pivot.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
	}
}
