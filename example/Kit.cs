using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What a scene file and the editor would give: objects built in code with placeholder art (no meshes
/// or pictures of their own), prefabs registered for Resources, and the printed output of a run.
/// </summary>
public static class Kit
{
	/// <summary>Every line a run prints; tests replace it to read the run.</summary>
	public static Action<string> Output = Console.WriteLine;
	public static void Say(string line) { Output(line); }

	static bool hooked;
	/// <summary>Prints sounds started, scene loads and the scripts' own log lines.</summary>
	public static void Hook()
	{
		if (hooked) return;
		hooked = true;
		AudioSource.Started += (source, clip) => Say("  sound: " + (clip != null ? clip.name : "(none)") + " [" + source.name + "]");
		Host.SceneLoaded = name => Say("scene loaded: " + name);
		Host.Log = line => Say("  log: " + line);
	}

	public static GameObject Obj(string name, Transform parent = null, Vector3 localPosition = default(Vector3))
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.localPosition = localPosition;
		return go;
	}
	public static T Add<T>(this GameObject go, Action<T> setup = null) where T : Component
	{
		var c = go.AddComponent<T>();
		if (setup != null) setup(c);
		return c;
	}
	public static T Child<T>(Transform parent, string name, Action<T> setup = null) where T : Component
	{
		return Obj(name, parent).Add(setup);
	}

	public static AudioClip Clip(string name, float length = 1f) { return new AudioClip(name, length); }
	public static AudioSource Audio(GameObject go, string clip, float length = 1f)
	{
		return go.Add<AudioSource>(a => { a.clip = clip == null ? null : Clip(clip, length); a.playOnAwake = false; });
	}
	public static Sprite Sprite(string name)
	{
		var s = UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
		s.name = name;
		return s;
	}
	public static Material Mat(string name) { return new Material(Shader.Find("Standard")) { name = name }; }
	public static Text Text(Transform parent, string name, string text = "")
	{
		var t = Child<Text>(parent, name);
		t.text = text;
		return t;
	}
	public static Image Image(Transform parent, string name, string sprite = null)
	{
		var i = Child<Image>(parent, name);
		if (sprite != null) i.sprite = Sprite(sprite);
		return i;
	}
	/// <summary>A plain visible part: a mesh renderer with a placeholder material.</summary>
	public static GameObject Visual(string name, Transform parent, Vector3 localPosition = default(Vector3))
	{
		var go = Obj(name, parent, localPosition);
		go.Add<MeshFilter>(f => f.mesh = new Mesh { name = name });
		go.Add<MeshRenderer>(r => r.material = Mat(name));
		return go;
	}
	/// <summary>A prefab template in Resources: built, registered, and never woken itself.</summary>
	public static GameObject Prefab(string resourcesPath, Action<GameObject> fill)
	{
		GameObject go = null;
		Host.Build(() =>
		{
			go = new GameObject(resourcesPath.Split('/').Last());
			Host.MakeAsset(go);
			fill(go);
			Host.MakeAsset(go);
		});
		if (resourcesPath.Contains("/")) Host.RegisterAsset(resourcesPath, go);
		return go;
	}

	/// <summary>
	/// A level's intro cutscene whose timeline ends by opening the level: a LevelOpen (levelname "game") on
	/// its own object, which holds no marker, so only the end event calls its OpenLevel.
	/// </summary>
	public static Cutscene Intro(string name, Transform parent, Vector3 at, float duration, int levelIndex)
	{
		var cut = Obj(name, parent, at).Add<Cutscene>(c => { c.duration = duration; c.endTarget = c.gameObject; c.endMethod = "OpenLevel"; });
		cut.gameObject.Add<LevelOpen>(l => { l.levelname = "game"; l.LevelId = levelIndex; });
		return cut;
	}

	public static string Active(GameObject go) { return go != null && go.activeInHierarchy ? "shown" : "hidden"; }
}

/// <summary>
/// The player's head: the VR camera (tagged MainCamera) and, ahead of it, the small "Eyes" trigger that
/// the gaze markers feel. Looking at something turns the head and puts the eyes' point on it.
/// </summary>
public class Gaze
{
	public GameObject head;
	public GameObject eyes;
	public Camera camera;

	public Gaze(Transform parent, Vector3 localPosition)
	{
		head = Kit.Obj("Head", parent, localPosition);
		head.tag = "MainCamera";
		camera = head.Add<Camera>();
		head.Add<VRCamera>();
		eyes = Kit.Obj("Eyes", head.transform, new Vector3(0, 0, 1));
		eyes.tag = "Eyes";
		eyes.Add<SphereCollider>(c => { c.isTrigger = true; c.radius = 0.05f; });
		eyes.Add<Rigidbody>(r => { r.isKinematic = true; r.useGravity = false; });
	}

	public void Look(Transform target) { Look(target.position); }
	public void Look(Vector3 point)
	{
		head.transform.LookAt(point);
		eyes.transform.position = point;
	}
	/// <summary>Looks straight ahead along a direction, the eyes a little way in front.</summary>
	public void LookAlong(Vector3 direction, float distance = 3f)
	{
		head.transform.rotation = Quaternion.LookRotation(direction);
		eyes.transform.position = head.transform.position + direction.normalized * distance;
	}
}
