using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using G = GameScene;

/// <summary>
/// The level scene driven as the example drives it: the level loads, the head looks at the start marker,
/// then steers along the path. Sounds are kept with the game time they started at.
/// </summary>
public abstract class LevelTest : GameTest
{
	protected readonly List<(float t, string line)> sounds = new List<(float, string)>();
	protected float flightStart = -1;
	protected bool crash;

	protected LevelTest()
	{
		var add = Kit.Output;
		Kit.Output = s => { add(s); if (s.StartsWith("  sound: ")) sounds.Add((Time.time, s.Substring(9))); };
	}

	protected static MainFlowController Flow { get { return G.flow; } }
	protected static PlayerController P { get { return G.player; } }
	protected static MainPathController Path { get { return G.flow.mainPathController; } }
	protected static ObjectInPath Runner { get { return Path.mainObject; } }
	protected static List<Tunnel> Tunnels { get { return Path.allExistedTunels; } }
	protected static string SetNow { get { return Tunnels[Runner.currentTunelId].mySet.name; } }

	/// <summary>Loads level index n (8 = free mode) and plays until the flight has begun.</summary>
	protected void Launch(int n)
	{
		G.Start(n);
		flightStart = -1;
		Flow.startPlayLevel += () => flightStart = Time.time;
		Xunit.Assert.True(Until(() => flightStart > 0, 6), "the flight starts");
	}

	/// <summary>Runs frames while the player steers, until the condition holds (true) or the time is out (false).</summary>
	protected bool Until(Func<bool> done, float seconds)
	{
		for (float end = Time.time + seconds; Time.time < end; G.Step(Host.FrameTime, crash))
			if (done()) return true;
		return done();
	}
	protected void Fly(float seconds, Action each = null)
	{
		for (float end = Time.time + seconds; Time.time < end;) { G.Step(Host.FrameTime, crash); if (each != null) each(); }
	}

	/// <summary>Start times of the sounds whose line ("clip [source]") contains the text.</summary>
	protected List<float> Played(string text) { return sounds.Where(s => s.line.Contains(text)).Select(s => s.t).ToList(); }

	/// <summary>A script's own private state, read where nothing else shows it.</summary>
	protected static T Field<T>(object o, string name)
	{
		for (var t = o.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (f != null) return (T)f.GetValue(o);
		}
		throw new MissingFieldException(o.GetType().Name, name);
	}
}
