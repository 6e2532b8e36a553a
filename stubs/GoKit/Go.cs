// Stand-in for the GoKit tween library: Go, its hidden runner and the Material colorTo extension, written from the game's callers.
using System.Collections.Generic;
using UnityEngine;

public static class Go
{
	static readonly List<GoTween> tweens = new List<GoTween>();
	static GoKitRunner runner;

	/// <summary>Tweens target's members over duration seconds; the config's property list is copied, so one config serves several targets.</summary>
	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		if (runner == null)
		{
			tweens.Clear(); // a destroyed runner means the host started over
			var go = new GameObject("GoKit");
			Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<GoKitRunner>();
		}
		var tween = new GoTween(target, duration, config);
		tweens.Add(tween);
		return tween;
	}

	public static void killAllTweensWithTarget(object target)
	{
		foreach (var t in tweens.ToArray())
			if (ReferenceEquals(t.target, target)) t.destroy();
	}

	internal static void remove(AbstractGoTween tween) => tweens.Remove(tween as GoTween);

	internal static void Step(float dt)
	{
		foreach (var t in tweens.ToArray())
		{
			if (t.state == GoTweenState.Destroyed) continue;
			bool alive = false;
			try { alive = t.Step(dt); }
			finally { if (!alive) tweens.Remove(t); }
		}
	}
}

/// <summary>Runs the tweens each frame.</summary>
class GoKitRunner : MonoBehaviour
{
	void Update() => Go.Step(Time.deltaTime);
}

public static class GoKitTweenExtensions
{
	public static GoTween colorTo(this Material self, float duration, Color endValue, string colorName = "_Color")
	{
		return Go.to(self, duration, new GoTweenConfig().colorProp(colorName, endValue));
	}
}
