// Stand-in for the Unity engine: the frame loop, coroutines, scenes, Resources, Time, Random and Application,
// plus a small host API (Host) that only the example and the tests use to build scenes and run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		/// <summary>Receives every Debug line; prints to the console unless the host replaces it.</summary>
		public static Action<string> Log = s => Console.WriteLine(s);
		/// <summary>Raised after a scene was loaded and woken.</summary>
		public static Action<string> SceneLoaded = delegate { };
		/// <summary>The label of a simulated IMGUI click, consumed by the GUI button that shows it.</summary>
		public static string PendingClick;
		/// <summary>Exceptions thrown by scripts; Unity logs them and goes on, and so does this loop.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static float FrameTime = 1f / 60f;
		public static string CurrentScene { get; private set; }

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<string> sceneOrder = new List<string>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static int loading;
		static bool inFrame;
		static string pendingScene;
		static double fixedAccum;

		class InvokeEntry { public MonoBehaviour owner; public string method; public double time; public float repeat; }

		// ---- host API ----
		public static void AddScene(string name, Action builder) { if (!scenes.ContainsKey(name)) sceneOrder.Add(name); scenes[name] = builder; }
		public static void RegisterAsset(string resourcesPath, Object asset)
		{
			if (asset is GameObject go) MakeAsset(go);
			assets[resourcesPath] = asset;
		}
		/// <summary>Marks a prefab template: it never wakes, gets no frame calls and is not found in the scene.</summary>
		public static GameObject MakeAsset(GameObject prefab)
		{
			prefab.isAsset = true;
			foreach (Transform child in prefab.transform) MakeAsset(child.gameObject);
			return prefab;
		}
		/// <summary>Runs a builder with waking held back, then wakes what it made, as a scene load does.</summary>
		public static void Build(Action builder)
		{
			var before = new HashSet<GameObject>(objects);
			Building(() => { builder(); return 0; });
			foreach (var go in objects.Where(g => !before.Contains(g)).ToList())
				if (go.transform.parentRaw == null) Awaken(go);
		}
		public static void LoadScene(string name) { if (inFrame) pendingScene = name; else DoLoad(name); }
		public static void Run(float seconds) { RunUntil(() => false, seconds); }
		public static bool RunUntil(Func<bool> done, float maxSeconds)
		{
			for (int i = 0, n = (int)Math.Round(maxSeconds / FrameTime); i < n; i++)
			{
				Frame();
				if (done()) return true;
			}
			return false;
		}
		public static void ClickButton(string label) { PendingClick = label; Frame(); PendingClick = null; }
		public static void Reset()
		{
			foreach (var go in objects.ToList()) if (go.transform.parentRaw == null) DestroyNow(go);
			objects.Clear(); scenes.Clear(); sceneOrder.Clear(); assets.Clear(); pendingDestroy.Clear();
			coroutines.Clear(); invokes.Clear(); Exceptions.Clear();
			pendingScene = null; CurrentScene = null; PendingClick = null; fixedAccum = 0; inFrame = false; loading = 0;
			Time.Restart();
			Physics.Reset();
		}

		public static void Frame()
		{
			inFrame = true;
			Time.Advance(FrameTime);
			foreach (var mb in Behaviours().Where(m => m && m.awoken && !m.started && m.onEnableCalled && m.enabled && m.go.activeInHierarchy))
			{
				mb.started = true;
				Call(mb, "Start", null);
			}
			fixedAccum += Time.deltaTime;
			while (fixedAccum >= Time.fixedDeltaTime - 1e-6)
			{
				fixedAccum -= Time.fixedDeltaTime;
				float dt = Time.deltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				CallAll("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				Time.deltaTime = dt;
			}
			CallAll("Update");
			foreach (var inv in invokes.ToList())
			{
				if (!inv.owner) { invokes.Remove(inv); continue; }
				if (Time.timeExact + 1e-5 < inv.time) continue;
				if (inv.repeat >= 0) inv.time += Math.Max(inv.repeat, 1e-3); else invokes.Remove(inv);
				Call(inv.owner, inv.method, null);
			}
			RunCoroutines(false);
			CallAll("LateUpdate");
			CallAll("OnGUI");
			RunCoroutines(true);
			foreach (var p in pendingDestroy.ToList())
				if (p.Value <= Time.timeExact + 1e-5) { pendingDestroy.Remove(p); DestroyNow(p.Key); }
			inFrame = false;
			if (pendingScene != null) { string s = pendingScene; pendingScene = null; DoLoad(s); }
		}

		// ---- scenes and objects ----
		static void DoLoad(string name)
		{
			if (!scenes.ContainsKey(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			foreach (var go in LiveObjects().Where(g => g.transform.parentRaw == null && !g.keepOnLoad).ToList()) DestroyNow(go);
			objects.RemoveAll(g => !g);
			CurrentScene = name;
			Time.timeSinceLevelLoad = 0;
			Build(scenes[name]);
			SceneLoaded(name);
		}
		internal static int SceneIndex(string name) { return sceneOrder.IndexOf(name); }
		internal static string SceneName(int index) { return index >= 0 && index < sceneOrder.Count ? sceneOrder[index] : "#" + index; }
		internal static Object LoadAsset(string path) { return assets.TryGetValue(path, out var a) ? a : null; }

		internal static void Register(GameObject go) { objects.Add(go); }
		internal static List<GameObject> LiveObjects() { return objects.Where(g => g && !g.isAsset).ToList(); }
		internal static IEnumerable<Component> LiveComponents(Type t)
		{
			return LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToList()).Where(c => c && t.IsInstanceOfType(c));
		}
		static IEnumerable<MonoBehaviour> Behaviours()
		{
			return LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>().ToList());
		}
		static void CallAll(string message)
		{
			foreach (var mb in Behaviours())
				if (mb && mb.started && mb.enabled && mb.onEnableCalled && mb.go.activeInHierarchy && Find(mb.GetType(), message) != null)
					Call(mb, message, null);
		}

		internal static T Building<T>(Func<T> f) { loading++; try { return f(); } finally { loading--; } }

		/// <summary>Wakes an object that became active: Awake once, then OnEnable, for each script below it.</summary>
		internal static void Awaken(GameObject go)
		{
			if (loading > 0 || !go || go.isAsset || !go.activeInHierarchy) return;
			foreach (var c in go.components.ToList()) Wake(c);
			foreach (Transform child in go.transform) Awaken(child.gameObject);
		}
		static void Wake(Component c)
		{
			if (!c || !c.go.activeInHierarchy) return;
			if (!c.awoken)
			{
				c.awoken = true;
				if (c is MonoBehaviour m) Call(m, "Awake", null); else c.EngineAwake();
			}
			if (c is MonoBehaviour mb && mb && mb.enabled && !mb.onEnableCalled && mb.go.activeInHierarchy)
			{
				mb.onEnableCalled = true;
				Call(mb, "OnEnable", null);
			}
		}
		internal static void ComponentAdded(Component c) { if (loading == 0 && !c.go.isAsset) Wake(c); }
		internal static void ActivationChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (was == now || go.isAsset) return;
			if (now) Awaken(go); else Disable(go);
		}
		static void Disable(GameObject go)
		{
			foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
			{
				if (mb.onEnableCalled) { mb.onEnableCalled = false; Call(mb, "OnDisable", null); }
				coroutines.RemoveAll(co => co.owner == mb && (co.done = true));
			}
			foreach (Transform child in go.transform) if (child.gameObject.activeSelf) Disable(child.gameObject);
		}
		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (!mb.awoken || !mb.go.activeInHierarchy) return;
			if (mb.enabled && !mb.onEnableCalled) { mb.onEnableCalled = true; Call(mb, "OnEnable", null); }
			else if (!mb.enabled && mb.onEnableCalled) { mb.onEnableCalled = false; Call(mb, "OnDisable", null); }
		}

		internal static void ScheduleDestroy(Object obj, float t) { pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.timeExact + t)); }
		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy && !go.isAsset) Disable(go);
				foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>(true)) if (mb.awoken) { mb.awoken = false; Call(mb, "OnDestroy", null); }
				go.transform.parentRaw?.children.Remove(go.transform);
				go.transform.parentRaw = null;
				MarkDestroyed(go);
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					if (mb.onEnableCalled) { mb.onEnableCalled = false; Call(mb, "OnDisable", null); }
					if (mb.awoken) Call(mb, "OnDestroy", null);
					StopCoroutines(mb, co => true);
				}
				c.destroyed = true;
				c.go.components.Remove(c);
			}
			else obj.destroyed = true;
		}
		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			foreach (var c in go.components) { c.destroyed = true; if (c is MonoBehaviour mb) StopCoroutines(mb, co => true); }
			foreach (var child in go.transform.children) MarkDestroyed(child.gameObject);
			objects.Remove(go);
		}

		// ---- messages ----
		static MethodInfo Find(Type t, string name)
		{
			string key = t.FullName + ":" + name;
			if (methods.TryGetValue(key, out var m)) return m;
			for (Type b = t; b != null && m == null; b = b.BaseType)
				m = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			return methods[key] = m;
		}
		/// <summary>Calls a message method by name; one that returns IEnumerator runs as a coroutine.</summary>
		internal static object Call(MonoBehaviour mb, string name, object arg, bool runCoroutine = true)
		{
			var m = Find(mb.GetType(), name);
			if (m == null) return null;
			object result = null;
			try { result = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null); }
			catch (TargetInvocationException e) { Report(e.InnerException, mb.GetType().Name + "." + name); }
			if (runCoroutine && result is IEnumerator routine) StartCoroutine(mb, routine, name);
			return result;
		}
		static void Report(Exception e, string where)
		{
			Exceptions.Add(e);
			Log("Exception in " + where + ": " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
		}

		// ---- coroutines and invokes ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (!owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine, method = method };
			coroutines.Add(co);
			Step(co);
			return co;
		}
		static void Step(Coroutine co)
		{
			bool more = false;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Report(e, co.owner.GetType().Name + " coroutine"); }
			if (co.done) return;
			if (!more) { co.done = true; coroutines.Remove(co); return; }
			object y = co.routine.Current;
			co.wait = null; co.endOfFrame = false; co.resumeTime = 0; co.resumeFrame = Time.frameCount + 1;
			if (y is WaitForSeconds w) { co.resumeTime = Time.timeExact + w.seconds; co.resumeFrame = 0; }
			else if (y is WaitForEndOfFrame) co.endOfFrame = true;
			else if (y is Coroutine || y is CustomYieldInstruction) co.wait = y;
			else if (y is IEnumerator inner) co.wait = StartCoroutine(co.owner, inner, null);
		}
		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var co in coroutines.ToList())
			{
				if (co.done) continue;
				if (!co.owner) { co.done = true; coroutines.Remove(co); continue; }
				if (co.endOfFrame != endOfFrame || !co.owner.go.activeInHierarchy) continue;
				if (co.wait is Coroutine c && !c.done) continue;
				if (co.wait is CustomYieldInstruction cy && cy.keepWaiting) continue;
				if (Time.timeExact + 1e-5 < co.resumeTime || Time.frameCount < co.resumeFrame) continue;
				Step(co);
			}
		}
		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var co in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList()) { co.done = true; coroutines.Remove(co); }
		}
		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.timeExact + time, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string method) { invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method)); }
		internal static bool IsInvoking(MonoBehaviour owner, string method) { return invokes.Any(i => i.owner == (object)owner && i.method == method); }
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner; internal IEnumerator routine; internal string method;
		internal bool done, endOfFrame; internal object wait; internal double resumeTime; internal int resumeFrame;
	}
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	/// <summary>
	/// Step does not recognize this yield, so the coroutine resumes in the next frame's Update-time
	/// pass, not after the next fixed step as in Unity.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public static class Time
	{
		internal static double timeExact;
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get { return (float)timeExact; } }
		public static float unscaledTime { get; private set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
		public static int frameCount { get; private set; }
		internal static void Advance(float frame)
		{
			frameCount++;
			unscaledDeltaTime = frame; unscaledTime += frame;
			deltaTime = frame * timeScale;
			timeExact += deltaTime; timeSinceLevelLoad += deltaTime;
		}
		internal static void Restart() { timeExact = 0; deltaTime = 0; unscaledTime = 0; timeSinceLevelLoad = 0; frameCount = 0; timeScale = 1f; }
	}

	public static class Random
	{
		/// <summary>
		/// A fixed seed makes every run give the same sequence unless InitState is called, whereas
		/// Unity seeds its generator differently on each start.
		/// </summary>
		static System.Random rng = new System.Random(12345);
		public static void InitState(int seed) { rng = new System.Random(seed); }
		/// <summary>
		/// NextDouble never returns 1, so 1 is never given here, while Unity's Random.value
		/// includes both 0 and 1.
		/// </summary>
		public static float value { get { return (float)rng.NextDouble(); } }
		/// <summary>
		/// Because value stays below 1, max itself is never returned here, unlike Unity's float
		/// Range, which includes both ends.
		/// </summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }
		public static int Range(int min, int max) { return max > min ? rng.Next(min, max) : max == min ? min : rng.Next(max + 1, min + 1); }
		public static Vector3 insideUnitSphere { get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; } }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Host.LoadAsset(path); }
		public static Object Load(string path, Type type) { var a = Host.LoadAsset(path); return type.IsInstanceOfType(a) ? a : null; }
		public static T Load<T>(string path) where T : Object { return Host.LoadAsset(path) as T; }
	}

	public static class Application
	{
		/// <summary>
		/// Nothing reads this field, so setting it has no effect here; each frame always advances
		/// by Host.FrameTime, unlike Unity, where it sets the frame rate the player aims for.
		/// </summary>
		public static int targetFrameRate = -1;
		public static bool isPlaying { get { return true; } }
		public static string loadedLevelName { get { return Host.CurrentScene; } }
		public static int loadedLevel { get { return Host.SceneIndex(Host.CurrentScene); } }
		public static void LoadLevel(string name) { Host.LoadScene(name); }
		public static void LoadLevel(int index) { Host.LoadScene(Host.SceneName(index)); }
		/// <summary>
		/// Only a log line is written and frames keep running, whereas Unity closes the player (and
		/// ignores the call in the editor).
		/// </summary>
		public static void Quit() { Debug.Log("Application.Quit"); }
		/// <summary>
		/// The URL is only logged, whereas Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}
	public static class SceneManager
	{
		public static void LoadScene(string name) { Host.LoadScene(name); }
		public static void LoadScene(int index) { Host.LoadScene(Host.SceneName(index)); }
		public static Scene GetActiveScene() { return new Scene { name = Host.CurrentScene, buildIndex = Host.SceneIndex(Host.CurrentScene) }; }
	}
}
