// Stand-in for the Unity engine: GameObject, Component, Behaviour and MonoBehaviour, written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfRaw = true;
		internal bool isAsset;
		internal bool keepOnLoad;
		Transform tr;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, typeof(Transform)) { }
		internal GameObject(string name, Type transformType)
		{
			this.name = name;
			tr = (Transform)Activator.CreateInstance(transformType);
			AddComponentRaw(tr);
			Host.Register(this);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfRaw; } }
		public bool activeInHierarchy { get { return activeSelfRaw && (tr.parentRaw == null || tr.parentRaw.gameObject.activeInHierarchy); } }
		/// <summary>
		/// Any tag string is simply compared here, so an undefined tag gives false, whereas Unity
		/// reports an error for a tag that is not defined.
		/// </summary>
		public bool CompareTag(string t) { return tag == t; }

		public void SetActive(bool value)
		{
			if (value == activeSelfRaw) return;
			bool was = activeInHierarchy;
			activeSelfRaw = value;
			Host.ActivationChanged(this, was);
		}

		internal Component AddComponentRaw(Component c)
		{
			c.go = this;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type t)
		{
			foreach (RequireComponent req in t.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(req.type) == null) AddComponent(req.type);
			if (typeof(Transform).IsAssignableFrom(t))
			{
				// A RectTransform takes the place of the plain Transform, keeping its pose and hierarchy.
				var old = tr;
				tr = (Transform)Activator.CreateInstance(t);
				tr.TakeOver(old);
				components[components.IndexOf(old)] = tr;
				tr.go = this;
				return tr;
			}
			var c = AddComponentRaw((Component)Activator.CreateInstance(t));
			Host.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type t) { return components.FirstOrDefault(c => c && t.IsInstanceOfType(c)); }
		public Component GetComponent(string typeName) { return components.FirstOrDefault(c => c && c.GetType().Name == typeName); }
		public T[] GetComponents<T>() { return components.Where(c => c && c is T).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, list, includeInactive);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			list.AddRange(go.GetComponents<T>());
			foreach (var child in go.tr.children) Collect(child.gameObject, list, includeInactive);
		}
		/// <summary>
		/// Inactive parents are searched here as well, unlike Unity's GetComponentInParent without
		/// includeInactive, which searches only active GameObjects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (var t = tr; t != null; t = t.parentRaw)
			{
				var c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		/// <summary>
		/// The options argument is ignored, so a message with no receiver passes silently here,
		/// where Unity logs an error under RequireReceiver. It is also sent while the object is
		/// inactive, which Unity does not do.
		/// </summary>
		public void SendMessage(string method, object arg = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			foreach (var mb in components.OfType<MonoBehaviour>().ToList())
				if (mb && mb.enabled) Host.Call(mb, method, arg);
		}

		/// <summary>Physics messages: to every script on the object, enabled or not, as Unity sends them.</summary>
		internal void Message(string method, object arg)
		{
			if (!activeInHierarchy) return;
			foreach (var mb in components.OfType<MonoBehaviour>().ToList())
				if (mb) Host.Call(mb, method, arg);
		}

		public static GameObject Find(string name)
		{
			return Host.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && (g.name == name || name.Contains("/") && PathOf(g).EndsWith(name)));
		}
		static string PathOf(GameObject g) { return g.tr.parentRaw == null ? "/" + g.name : PathOf(g.tr.parentRaw.gameObject) + "/" + g.name; }
		public static GameObject FindGameObjectWithTag(string tag) { return Host.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Host.LiveObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray(); }
	}

	public class Component : Object
	{
		internal GameObject go;
		[NonSerialized] internal bool awoken;
		/// <summary>Engine components that act when their object first wakes (playOnAwake) override this.</summary>
		internal virtual void EngineAwake() { }
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string t) { return go.tag == t; }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type t) { return go.GetComponent(t); }
		public Component GetComponent(string typeName) { return go.GetComponent(typeName); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
		public void SendMessage(string method, object arg = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage(method, arg, options); }
		/// <summary>Called on each component of a fresh Instantiate clone after its fields were copied.</summary>
		internal virtual void OnCloned() { }
	}

	public class Behaviour : Component
	{
		bool enabledField = true;
		public bool enabled
		{
			get { return enabledField; }
			set
			{
				if (value == enabledField) return;
				enabledField = value;
				if (this is MonoBehaviour mb) Host.EnabledChanged(mb);
			}
		}
		public bool isActiveAndEnabled { get { return enabledField && go != null && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool started, onEnableCalled;
		[NonSerialized] internal bool useGUILayout = true;

		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string method) { return StartCoroutine(method, null); }
		public Coroutine StartCoroutine(string method, object arg)
		{
			return Host.StartCoroutine(this, (IEnumerator)Host.Call(this, method, arg, false), method);
		}
		public void StopCoroutine(Coroutine c) { Host.StopCoroutines(this, co => co == c); }
		public void StopCoroutine(IEnumerator routine) { Host.StopCoroutines(this, co => co.routine == routine); }
		public void StopCoroutine(string method) { Host.StopCoroutines(this, co => co.method == method); }
		public void StopAllCoroutines() { Host.StopCoroutines(this, co => true); }
		public void Invoke(string method, float time) { Host.AddInvoke(this, method, time, -1f); }
		public void InvokeRepeating(string method, float time, float repeatRate) { Host.AddInvoke(this, method, time, repeatRate); }
		public void CancelInvoke() { Host.CancelInvoke(this, null); }
		public void CancelInvoke(string method) { Host.CancelInvoke(this, method); }
		public bool IsInvoking(string method) { return Host.IsInvoking(this, method); }
		public static void print(object message) { Debug.Log(message); }
	}
}
