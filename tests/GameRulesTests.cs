using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using G = GameScene;
using O = MainPathController.ObstacleToCreate;

/// <summary>The rules the level rests on: the path, obstacle placement, upgrades, hits, lock-on, free mode's filling, the trial check.</summary>
public class GameRulesTests : LevelTest
{
	static float Along(Transform o, Tunnel t) { return Vector3.Dot(o.position - t.transform.position, t.transform.forward) / t.TunnelLength; }
	static float FromAxis(Transform o, Tunnel t) { return Vector3.ProjectOnPlane(o.position - t.transform.position, t.transform.forward).magnitude; }

	[Fact]
	public void Path_TunnelsJoinEndToEnd_CoordinatesAddUp_AndLengthsAndPercentComeFromTheSets()
	{
		Launch(0);
		Assert.True(Until(() => Tunnels.Count >= 7, 10));
		var sets = Path.AllTunnelSets;
		Assert.Equal(new float[] { 0, 100, 300, 400, 520, 920, 1120, 1320 }, sets.Select(s => s.pathStart));
		Assert.Equal(1420, Path.AllPathDistance);
		Assert.Equal(1420, Path.AllPathDistanceWithOutLoops);
		Assert.All(sets, s => Assert.Equal(s.pathDistance / s.speed, s.aroundTime, 4));
		Assert.Equal(sets.Sum(s => s.aroundTime), Path.AllAroundTime, 3);
		var built = Tunnels;
		Assert.Equal(built.Count, built.Distinct().Count());
		Assert.Equal(new[] { "Surface", "Upper Caves", "Upper Caves", "Fork", "Narrow Pass", "Narrow Pass", "Rockfall" }, built.Take(7).Select(t => t.mySet.name));
		Assert.All(built, t => Assert.Same(sets[t.mySet.setId], t.mySet));
		Assert.Equal(Vector3.zero, built[0].startPoint);
		Assert.Equal(0, built[0].startPointCoordinate);
		Assert.InRange(Vector3.Angle(built[0].transform.forward, Vector3.ProjectOnPlane(built[0].transform.forward, Vector3.up)), 10, 30);
		for (int i = 1; i < built.Count; i++)
		{
			Tunnel a = built[i - 1], b = built[i];
			Assert.True(Vector3.Distance(a.transform.position + a.transform.forward * a.TunnelLength / 2, b.startPoint) < 0.01f, "tunnel " + i + " starts where " + (i - 1) + " ends");
			Assert.Equal(a.startPointCoordinate + a.TunnelLength, b.startPointCoordinate);
			Assert.True(Vector3.Distance(b.startPoint, b.betweenTunnels.transform.position) < 0.01f);
		}
		var now = built[Runner.currentTunelId];
		Assert.InRange(Runner.PositionInPath - now.startPointCoordinate, 0, now.TunnelLength);
		Assert.True(Vector3.Distance(now.startPoint + now.transform.forward * (Runner.PositionInPath - now.startPointCoordinate), Runner.transform.position) < 0.1f);
		Assert.Equal(Runner.PositionInPathWithOutLoops / 1420, Flow.uiController.pathHud.newValue, 2);
	}

	/// <summary>A tunnel just built: its obstacles by count, spacing, turn and placement.</summary>
	static void CheckObstacles(Tunnel t, HashSet<string> kinds)
	{
		var set = t.mySet;
		var objs = t.transform.Cast<Transform>().Where(c => c.CompareTag("obstacle")).OrderBy(c => Along(c, t)).ToList();
		var entries = objs.Select(o => set.obstacles.Single(e => e.obstacle.ToString() == o.name)).ToList();
		foreach (var e in set.obstacles) Assert.InRange(entries.Count(x => x == e), e.minObjectsInTunnel, e.maxObjectsInTunnel);
		int n = objs.Count;
		for (int k = 0; k < n; k++) Assert.Equal((k + 0.5f) * 0.9f / n - 0.45f, Along(objs[k], t), 1e-4f);
		// kinds take turns: each round places one of every kind that still has some
		var turns = new List<O>();
		for (int round = 0; turns.Count < n; round++) turns.AddRange(set.obstacles.Where(e => entries.Count(x => x == e) > round));
		Assert.Equal(turns, entries);
		for (int k = 0; k < n; k++)
		{
			Transform o = objs[k];
			switch (entries[k].positionType)
			{
				case O.PositionalType.Random:
					Assert.True(FromAxis(o, t) <= t.DrillAreaRadius * (o.GetComponent<Bonus>() ? 0.67f : 1), o.name + " in the drill area");
					break;
				case O.PositionalType.TubeRotation:
					Assert.Equal(10, FromAxis(o, t), 3);
					break;
				default:
					Assert.InRange(FromAxis(o, t), t.TunnelR * 0.95f, t.TunnelR + 0.01f);
					if (entries[k].positionType == O.PositionalType.Wall_UpCenter)
						Assert.True(Vector3.Angle(o.up, -Vector3.ProjectOnPlane(o.position - t.transform.position, t.transform.forward)) < 0.5f);
					break;
			}
			kinds.Add(entries[k].positionType.ToString());
		}
	}

	[Fact]
	public void Obstacles_CountedPerSet_SpacedEvenlyAndInTurn_AndPlacedByTheirType()
	{
		Launch(0);
		var kinds = new HashSet<string>();
		int done = 1;
		Assert.True(Until(() =>
		{
			for (; done < Tunnels.Count && done < 6; done++) CheckObstacles(Tunnels[done], kinds);
			return Tunnels.Count == 7;
		}, 10));
		Assert.Superset(new HashSet<string> { "Random", "Wall_Up", "Wall_UpCenter", "Sign", "TubeRotation" }, kinds);
		// the rock fall: a pipe at the tunnel's start, a wheel at its end facing back, stones thrown back
		var fall = Tunnels[6];
		var kids = fall.transform.Cast<Transform>().Where(c => c.CompareTag("obstacle")).ToList();
		Assert.Equal(-0.45f, Along(kids.Single(c => c.name == "StolbPipes"), fall), 1e-4f);
		var wheel = kids.Single(c => c.name == "Wheel");
		Assert.Equal(0.45f, Along(wheel, fall), 1e-4f);
		Assert.True(FromAxis(wheel, fall) < 0.01f);
		Assert.True(Vector3.Angle(wheel.up, -fall.transform.forward) < 0.1f);
		Fly(0.1f);
		var stone = kids.Single(c => c.name == "Stone_GrayDynamic_10m").GetComponent<Rigidbody>();
		Assert.True(Vector3.Angle(stone.velocity, -fall.transform.forward) < 0.5f);
		Assert.Empty(Host.Exceptions);
	}
}
