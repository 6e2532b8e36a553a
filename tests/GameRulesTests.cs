/*
 * Checks, case by case, the rules the level is built on: how the path's sets add up and tunnels
 * join, how obstacles are counted and placed in a new tunnel, how bought upgrades change the
 * craft, how impact angle sets damage, how lock-on depends on angle, range and rockets, how free
 * mode fills tunnels by difficulty, and how the end window behaves around 20 s. Along and FromAxis
 * put an object's position into a tunnel's own frame, and CheckObstacles applies them to each
 * tunnel as it is built. Several tests step frames through Host directly and read private fields
 * through Field or reflection.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using G = GameScene;
using O = MainPathController.ObstacleToCreate;

/// <summary>The rules the level rests on: the path, obstacle placement, upgrades, hits, lock-on, free mode's filling, the trial check.</summary>
public class GameRulesTests : LevelTest
{
	/// <summary>
	/// Offset along the tunnel's forward axis as a fraction of its length, measured from the
	/// tunnel's centre; for example, -0.45 is near the start and 0.45 is near the end.
	/// </summary>
	static float Along(Transform o, Tunnel t) { return Vector3.Dot(o.position - t.transform.position, t.transform.forward) / t.TunnelLength; }
	/// <summary>
	/// Distance from the tunnel's centre line, which is the offset with its forward part removed.
	/// </summary>
	static float FromAxis(Transform o, Tunnel t) { return Vector3.ProjectOnPlane(o.position - t.transform.position, t.transform.forward).magnitude; }

	[Fact]
	public void Path_TunnelsJoinEndToEnd_CoordinatesAddUp_AndLengthsAndPercentComeFromTheSets()
	{
		Launch(0);
		Assert.True(Until(() => Tunnels.Count >= 7, 10));
		var sets = Path.AllTunnelSets;
		// Set starts are running sums of set distances; the last starts at 1320 and is 100 long,
		// which gives the 1420 total.
		Assert.Equal(new float[] { 0, 100, 300, 400, 520, 920, 1120, 1320 }, sets.Select(s => s.pathStart));
		Assert.Equal(1420, Path.AllPathDistance);
		Assert.Equal(1420, Path.AllPathDistanceWithOutLoops);
		// aroundTime is distance over speed; for example, a 200 m set at 40 gives 5 s.
		Assert.All(sets, s => Assert.Equal(s.pathDistance / s.speed, s.aroundTime, 4));
		Assert.Equal(sets.Sum(s => s.aroundTime), Path.AllAroundTime, 3);
		var built = Tunnels;
		Assert.Equal(built.Count, built.Distinct().Count());
		// A set with more than one tunnel repeats in the list, as Upper Caves and Narrow Pass do
		// here.
		Assert.Equal(new[] { "Surface", "Upper Caves", "Upper Caves", "Fork", "Narrow Pass", "Narrow Pass", "Rockfall" }, built.Take(7).Select(t => t.mySet.name));
		Assert.All(built, t => Assert.Same(sets[t.mySet.setId], t.mySet));
		Assert.Equal(Vector3.zero, built[0].startPoint);
		Assert.Equal(0, built[0].startPointCoordinate);
		// The first tunnel points 10 to 30 degrees off the horizontal.
		Assert.InRange(Vector3.Angle(built[0].transform.forward, Vector3.ProjectOnPlane(built[0].transform.forward, Vector3.up)), 10, 30);
		for (int i = 1; i < built.Count; i++)
		{
			Tunnel a = built[i - 1], b = built[i];
			// A tunnel's position is its centre, so it ends half its length ahead. The next tunnel
			// starts there within 1 cm, and its coordinate adds the length.
			Assert.True(Vector3.Distance(a.transform.position + a.transform.forward * a.TunnelLength / 2, b.startPoint) < 0.01f, "tunnel " + i + " starts where " + (i - 1) + " ends");
			Assert.Equal(a.startPointCoordinate + a.TunnelLength, b.startPointCoordinate);
			Assert.True(Vector3.Distance(b.startPoint, b.betweenTunnels.transform.position) < 0.01f);
		}
		var now = built[Runner.currentTunelId];
		Assert.InRange(Runner.PositionInPath - now.startPointCoordinate, 0, now.TunnelLength);
		// The runner sits on the current tunnel's axis, as far from its start as the path
		// coordinates differ.
		Assert.True(Vector3.Distance(now.startPoint + now.transform.forward * (Runner.PositionInPath - now.startPointCoordinate), Runner.transform.position) < 0.1f);
		Assert.Equal(Runner.PositionInPathWithOutLoops / 1420, Flow.uiController.pathHud.newValue, 2);
	}

	/// <summary>A tunnel just built: its obstacles by count, spacing, turn and placement.</summary>
	static void CheckObstacles(Tunnel t, HashSet<O.PositionalType> kinds)
	{
		var set = t.mySet;
		// The obstacles are the tunnel's direct children tagged "obstacle". Each is matched to the
		// set entry whose obstacle text equals its name, and each entry's count must stay within
		// its min..max.
		var objs = t.transform.Cast<Transform>().Where(c => c.CompareTag("obstacle")).ToList();
		var entries = objs.Select(o => set.obstacles.Single(e => e.obstacle.ToString() == o.name)).ToList();
		foreach (var e in set.obstacles) Assert.InRange(entries.Count(x => x == e), e.minObjectsInTunnel, e.maxObjectsInTunnel);
		// kinds take turns, one of each kind a round, in even steps over 0.9 of the length around the middle
		var turns = new List<O>();
		// Rebuilds the turn order: each round r adds, in set order, every entry with more than r
		// objects; for example, counts A=2 and B=1 give A, B, A.
		for (int round = 0; turns.Count < objs.Count; round++) turns.AddRange(set.obstacles.Where(e => entries.Count(x => x == e) > round));
		for (int i = 0; i < objs.Count; i++)
		{
			Transform o = objs[i];
			var e = entries[i];
			// Slot k of n sits at (k + 0.5) × 0.9 / n - 0.45; for n = 3 that gives -0.3, 0 and
			// 0.3. Objects placed at the start or end sit at ±0.45 instead.
			var slots = turns.Select((x, k) => (x, at: (k + 0.5f) * 0.9f / turns.Count - 0.45f)).Where(s => s.x == e).Select(s => s.at);
			float along = Along(o, t), off = FromAxis(o, t);
			switch (e.positionType)
			{
				case O.PositionalType.TubeRotationAtStart: Assert.Equal(-0.45f, along, 1e-4f); break;
				case O.PositionalType.CenterEndObjectUpisForward: Assert.Equal(0.45f, along, 1e-4f); break;
				default: Assert.Contains(slots, at => Mathf.Abs(at - along) < 1e-4f); break;
			}
			switch (e.positionType)
			{
				case O.PositionalType.Random:
					// Random objects stay inside the drill area, and bonuses inside two thirds of
					// it.
					Assert.True(off <= t.DrillAreaRadius * (o.GetComponent<Bonus>() ? 0.67f : 1), o.name + " in the drill area");
					break;
				case O.PositionalType.TubeRotation:
				case O.PositionalType.TubeRotationAtStart:
					Assert.Equal(10, off, 1e-3f);
					break;
				case O.PositionalType.CenterEndObjectUpisForward:
					Assert.True(off < 0.01f && Vector3.Angle(o.up, -t.transform.forward) < 0.1f);
					break;
				default:
					// Wall kinds lie between 95% of the radius and the radius itself.
					// Wall_UpCenter also turns its up toward the axis.
					Assert.InRange(off, t.TunnelR * 0.95f, t.TunnelR + 0.01f);
					if (e.positionType == O.PositionalType.Wall_UpCenter)
						Assert.True(Vector3.Angle(o.up, -Vector3.ProjectOnPlane(o.position - t.transform.position, t.transform.forward)) < 0.5f);
					break;
			}
			kinds.Add(e.positionType);
		}
	}

	[Fact]
	public void Obstacles_CountedPerSet_SpacedEvenlyAndInTurn_AndPlacedByTheirType()
	{
		Launch(0);
		var kinds = new HashSet<O.PositionalType>();
		// done starts at 1, so the first tunnel is never checked, and it moves forward as tunnels
		// appear, so each is checked once, right after it is built.
		int done = 1;
		Assert.True(Until(() =>
		{
			for (; done < Tunnels.Count; done++) CheckObstacles(Tunnels[done], kinds);
			return Tunnels.Count == 8;
		}, 15));
		Assert.Superset(new HashSet<O.PositionalType> { O.PositionalType.Random, O.PositionalType.Wall_Up, O.PositionalType.Wall_UpCenter }, kinds);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Upgrades_BoughtBeforeTheLevel_RaiseTheCraft_AndItsRepairAndFuelPickupsGiveTheLevelsBonus()
	{
		DataSave.LoadData();
		DataSave.AddMoney(100);
		foreach (var u in new[] { DataSave.upgradeType.fuel, DataSave.upgradeType.speed, DataSave.upgradeType.health, DataSave.upgradeType.weapon })
			DataSave.BuyUpgrade(DataSave.getNextUpgrade(u));
		Launch(0);
		// Upgraded values: health 150, fuel 70, thrust 45000, 15 rockets and a reticle scale of
		// 1.5.
		Assert.Equal(150, P.Health);
		Assert.Equal(70, P.Fuel, 0);
		Assert.Equal(45000, P.thrust);
		Assert.Equal(15, P.Rocket);
		Assert.Equal("15", Flow.uiController.rocketText.text);
		Assert.Equal(1.5f, P.ShotAim.localScale.x);
		// A hit of 60 leaves 90 of 150, so the health dial reads 0.6.
		Flow.getHit(60);
		Assert.Equal(0.6f, Flow.uiController.healthHud.newValue, 1e-4f);
		Bonus[] bonuses = null;
		Assert.True(Until(() => (bonuses = Object.FindObjectsOfType<Bonus>()).Any(b => b.BonusType == Bonus.bonusType.health), 15));
		var got = new List<float>();
		Flow.getHealth += a => got.Add(a);
		Flow.getFuel += a => got.Add(a);
		float fuel = P.Fuel;
		// The bonuses are collected by direct calls. The upgraded repair gives 20, taking health
		// from 90 to 110, and fuel gains 15 up to the cap of 70.
		bonuses.First(b => b.BonusType == Bonus.bonusType.health).BonusTypeCheck();
		bonuses.First(b => b.BonusType == Bonus.bonusType.fuel).BonusTypeCheck();
		Assert.Equal(new float[] { 20, 15 }, got);
		Assert.Equal(110, P.Health);
		Assert.Equal(Mathf.Min(70, fuel + 15), P.Fuel, 0);
	}

	/// <summary>A rock (its own rigidbody, so the physics sees the pair) put against the drill from a direction.</summary>
	static void Knock(float angle, int layer = 0)
	{
		var d = G.drill.transform;
		var rock = new GameObject("Rock") { tag = "obstacle", layer = layer };
		rock.AddComponent<SphereCollider>().radius = 1;
		rock.AddComponent<Rigidbody>().useGravity = false;
		// The rock's centre is 2.3 from the drill, turned by the angle about the drill's up from
		// its forward.
		rock.transform.position = d.position + Quaternion.AngleAxis(angle, d.up) * d.forward * 2.3f;
		// One frame lets the pair touch, and a second frame after the destroy clears the rock
		// before the next knock.
		Host.Frame();
		Object.Destroy(rock);
		Host.Frame();
	}

	[Fact]
	public void Hits_DamageByImpactAngle_WaterNotice_AndBombsHurtOnlyWithinTheirRadius()
	{
		// Level 5 is started without Launch and run for 1 s before rocks are knocked against the
		// drill by hand.
		G.Start(5);
		Host.Run(1);
		var hits = new List<float>();
		var fly = new List<NotificationController.flyNotificationTypes>();
		Flow.getHit += d => hits.Add(d);
		Flow.flyNotification += (p, t) => fly.Add(t);
		Knock(0);
		Knock(60, 4);
		Knock(150);
		Knock(0);
		// Rounded to cents, the four knocks deal 0, 30, 0 and 22.5. Their total of 52.5 leaves
		// 47.5 health, and every knock plays the drill hit sound even when it deals no damage.
		Assert.Equal(new[] { 0, 30, 0, 22.5f }, hits.Select(h => Mathf.Round(h * 100) / 100));
		Assert.Equal(new[] { 0, 5, 0, 0 }, fly.Select(f => (int)f));
		Assert.Equal(4, Played("drill hit [Drill]").Count);
		Assert.Equal(100 - 52.5f, P.Health, 1e-3f);
		// below 30% the craft smokes black with a bad engine, from 30% on it is well again
		Flow.getHit(18);
		Assert.True(P.particlesBlack.gameObject.activeSelf);
		Assert.Same(G.drill.engineBad, G.drill.engine.clip);
		Flow.getHealth(1);
		Assert.False(P.particlesBlack.gameObject.activeSelf);
		Assert.True(P.particlesWhite.gameObject.activeSelf);
		Assert.Same(G.drill.engineNormal, G.drill.engine.clip);
		hits.Clear();
		var bomb = Object.FindObjectsOfType<SimpleBomb>().First(b => b.name == "BombStatic");
		bomb.BurstAftersomeTime(1);
		Host.Run(1.1f);
		Assert.False(bomb.visual.gameObject.activeSelf);
		Assert.Single(Played("bomb burst [BombStatic]"));
		// Bursting where it stands records no hit on the drill.
		Assert.Empty(hits);
		bomb.Init(Flow);
		Assert.True(bomb.visual.gameObject.activeSelf);
		// Reset and placed 0.5 inside its detect radius above the drill, the bomb hits once for
		// its damage within one frame.
		bomb.transform.position = G.drill.transform.position + Vector3.up * (bomb.bombDetectRadius - 0.5f);
		Host.Frame();
		Assert.Equal(new[] { bomb.damage }, hits);
		Assert.Equal(NotificationController.flyNotificationTypes.Damage, fly.Last());
		// With visibleFalse set, the bomb is still active at 1.9 s and off by 2.1 s.
		bomb.visibleFalse = true;
		Host.Run(1.9f);
		Assert.True(bomb.gameObject.activeSelf);
		Host.Run(0.2f);
		Assert.False(bomb.gameObject.activeSelf);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void LockOn_OnlyUnderTheReticle_Within150m_WithARocket_AndATargetFallsWhenItsLivesAreGone()
	{
		Launch(0);
		Fly(3);
		var aim = Object.FindObjectsOfType<AimObject>().First(a => a.name == "StoneAimObject");
		Assert.Equal(2, aim.Lives);
		// holds the target at a distance and an angle off the reticle, as seen from the camera
		System.Action<float, float, float> hold = (dist, off, seconds) =>
		{
			for (float end = Time.time + seconds; Time.time < end && aim.myState == AimObject.aimStates.notActive;)
			{
				Vector3 cam = P.CameraParent.position, r = (P.ShotAim.position - cam).normalized;
				aim.transform.position = cam + Quaternion.AngleAxis(off, P.CameraParent.up) * r * dist;
				Host.Frame();
			}
		};
		// cone is the reticle's max angle plus the half-angle that 0.4 times the marker's x scale
		// spans at 60. The next three holds are outside the cone, out of range at 155, and without
		// rockets, and none of them may lock.
		float cone = P.maxAngleForShotAim + Mathf.Atan(aim.AimActiveObject.localScale.x * 0.4f / 60) * Mathf.Rad2Deg;
		hold(60, cone + 0.3f, 0.5f);
		hold(155, 0, 0.5f);
		P.Rocket = 0;
		hold(60, 0, 0.5f);
		Assert.Equal(AimObject.aimStates.notActive, aim.myState);
		P.Rocket = 5;
		// 0.3° inside the cone with rockets, the target locks and one rocket is spent.
		hold(60, cone - 0.3f, 0.1f);
		Assert.Equal(AimObject.aimStates.active, aim.myState);
		Assert.Equal(4, P.Rocket);
		Assert.True(Until(() => aim.Lives == 1, 1.2f));
		// After a hit the target returns to notActive within 5.1 s and can be locked again, and
		// its second hit leaves it 0 lives.
		Assert.True(Until(() => aim.myState == AimObject.aimStates.notActive, 5.1f));
		hold(60, 0, 0.1f);
		Assert.Equal(3, P.Rocket);
		Assert.True(Until(() => aim.Lives == 0, 1.2f));
		float fell = Time.time;
		Assert.Equal(AimObject.aimStates.destroy, aim.myState);
		// A fallen target shrinks to zero scale and switches off about 1 s after its last life
		// went.
		Assert.True(Until(() => aim.transform.localScale == Vector3.zero, 0.6f));
		Assert.True(Until(() => !aim.gameObject.activeSelf, 0.6f));
		Assert.Equal(fell + 1, Time.time, 1);
		// a target that shrinks a child of its own gets the child back when it is woken again
		Transform body = null;
		Host.Build(() => body = Kit.Visual("Body", aim.transform).transform);
		aim.gameObject.SetActive(true);
		// After the target falls the new child is at zero scale, and turning the target back on
		// restores the child's scale to one.
		aim.objectToScale = body;
		aim.Lives = 1;
		hold(60, 0, 0.1f);
		Assert.True(Until(() => !aim.gameObject.activeSelf, 2.5f));
		Assert.Equal(Vector3.zero, body.localScale);
		aim.gameObject.SetActive(true);
		Assert.Equal(Vector3.one, body.localScale);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void FreeMode_FillsEachNewTunnelToItsDifficulty_WithPickupsByChance()
	{
		// Index 8 starts free mode, and makeTunnel is called by hand one frame after FreeMode
		// appears.
		G.Start(8);
		FreeMode free = null;
		Assert.True(Until(() => (free = Object.FindObjectOfType<FreeMode>()) != null, 1));
		Host.Frame();
		var set = Path.AllTunnelSets[2];
		// Each obstacle mapped to its difficulty across all setups; ToDictionary throws if an
		// obstacle is listed twice.
		var cost = free.allSetups.SelectMany(t => t.obstacleDifficults).ToDictionary(d => d.obstacle, d => d.difficult);
		var pickups = new[] { free.fuel, free.health, free.note, free.rocket };
		var seen = new List<O>();
		// Thirty tunnels made into set 2. Each uses only obstacles its setup lists, plus pickups;
		// the costs of the non-pickups add up to 3, and each pickup appears at most once.
		for (int i = 0; i < 30; i++)
		{
			free.makeTunnel();
			var setup = free.allSetups.Single(t => t.tunnel == set.type);
			Assert.StartsWith(set.type.ToString(), set.name);
			Assert.All(set.obstacles.Except(pickups), o => Assert.Contains(setup.obstacleDifficults, d => d.obstacle == o));
			Assert.Equal(3, set.obstacles.Sum(o => cost.TryGetValue(o, out int c) ? c : 0));
			Assert.All(pickups, p => Assert.True(set.obstacles.Count(o => o == p) <= 1));
			seen.AddRange(set.obstacles.Intersect(pickups));
		}
		// Each pickup shows up in 1 to 29 of the 30 tunnels, and notes show up more often than
		// rockets.
		Assert.All(pickups, p => Assert.InRange(seen.Count(o => o == p), 1, 29));
		Assert.True(seen.Count(o => o == free.note) > seen.Count(o => o == free.rocket));
		// a remainder no obstacle costs is left empty
		foreach (var t in free.allSetups) t.obstacleDifficults = t.obstacleDifficults.Where(d => d.difficult == 2).ToList();
		// With only cost-2 obstacles left, a budget of 3 fits one of them and leaves 1 unused.
		free.makeTunnel();
		Assert.Equal(2, set.obstacles.Sum(o => cost.TryGetValue(o, out int c) ? c : 0));
		// a remainder above 3 that every obstacle costs more than is dropped too
		foreach (var t in free.allSetups) t.obstacleDifficults = t.obstacleDifficults.Select(d => new FreeMode.ObstacleDifficult { obstacle = d.obstacle, difficult = 5 }).ToList();
		// With a budget of 9 and every obstacle costing 5, one obstacle fits and the remaining 4
		// is dropped. The 5 s wait fails the test instead of hanging if filling never ends.
		typeof(FreeMode).GetField("difficult", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(free, 9);
		Assert.True(System.Threading.Tasks.Task.Run(free.makeTunnel).Wait(5000), "the tunnel is made");
		Assert.Single(set.obstacles.Except(pickups));
	}

	[Fact]
	public void TrialCheck_ClosesAWindowOpenedAfter20s_AndAnEmptyTankEndsTheFlight()
	{
		Launch(0);
		// Fuel 1 runs dry within 2.1 s, well before 20 s, and shows the death window with the
		// empty-fuel sprite.
		P.Fuel = 1;
		Assert.True(Until(() => G.dead, 2.1f));
		Assert.True(Time.time < 20);
		var w = G.deathWindow;
		Assert.True(w.gameObject.activeSelf);
		Assert.Same(P.endWindowIfFuelOver, P.imageWindowDeath.sprite);
		// Flies to 19.9 s after the window's private startTime. Turning the window off and on
		// there keeps it open, but 0.2 s later, past 20 s, the same toggle closes it.
		Fly(Field<float>(w, "startTime") + 19.9f - Time.time);
		w.gameObject.SetActive(false);
		w.gameObject.SetActive(true);
		Assert.True(w.gameObject.activeSelf);
		Fly(0.2f);
		w.gameObject.SetActive(false);
		w.gameObject.SetActive(true);
		Assert.False(w.gameObject.activeSelf);
		Assert.Empty(Host.Exceptions);
	}
}
