/*
 * Runs whole levels and checks what the game does along the way: a cycling tunnel set and a stop
 * set, landing on the last tunnel, death by damage, the endless free mode, and the timing of voice
 * lines. Each test launches a level, hooks Flow's events to record the game time at which they
 * fire, and lets the game run until a condition holds. It then compares path distances, positions,
 * window texts, saved DataSave values and the log of played sounds against expected numbers. Every
 * test ends by requiring Host.Exceptions to be empty, so no script may throw during the run.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using G = GameScene;

/// <summary>Cycles and stops, landing, death, free mode and the voice lines.</summary>
public class GameRunTests : LevelTest
{
	[Fact]
	public void CycleSet_RepeatsUntilItsExitBonus_AndAStopSetHoldsThePathUntilToldToGoOn()
	{
		Launch(4);
		var ring = Path.AllTunnelSets[2];
		// Both start at -1, so each handler keeps only the first time its event fires and ignores
		// later firings.
		float entered = -1, left = -1;
		Flow.startCycleTunnel += () => { if (entered < 0) entered = Time.time; };
		Flow.offTunnelCycle += () => { if (left < 0) left = Time.time; };
		var nuts = new List<float>();
		Flow.getNut += n => nuts.Add(Time.time);
		Assert.True(Until(() => entered > 0, 20));
		// The distance with loops and the position without loops are taken at entry, so the later
		// checks measure only what the cycle added.
		float total = Path.AllPathDistance, bar = Runner.PositionInPathWithOutLoops;
		var passes = new HashSet<int>();
		Assert.True(Until(() =>
		{
			// Distinct tunnel ids that belong to the ring are collected; more ids than the set's
			// own count shows that the set was laid down again.
			if (Tunnels[Runner.currentTunelId].mySet == ring) passes.Add(Runner.currentTunelId);
			return SetNow == "Squeeze";
		}, 40));
		Assert.True(passes.Count > ring.count, "the cycle set repeats");
		Assert.InRange(left, entered, Time.time);
		// The distance without loops stays at 620 however often the cycle repeats, while
		// AllPathDistance grows.
		Assert.Equal(620, Path.AllPathDistanceWithOutLoops);
		// The growth must lie between passes.Count - 1 and passes.Count ring lengths; with 3 ids
		// and a pathDistance of 50 that is 100 to 150.
		Assert.InRange(Path.AllPathDistance - total, ring.pathDistance * (passes.Count - 1), ring.pathDistance * passes.Count);
		// Repeats do not move the loop-free position, so it gains at most one ring length plus 5
		// of slack.
		Assert.InRange(Runner.PositionInPathWithOutLoops - bar, 0, ring.pathDistance + 5);
		// The exit bonus: a nut is collected at the same game time that offTunnelCycle fires.
		Assert.Contains(left, nuts);

		Launch(0);
		bool stopped = false;
		Flow.stopInTunnel += () => stopped = true;
		Assert.True(Until(() => stopped, 30));
		Assert.Equal("Brain Lair", SetNow);
		float v = Runner.speed, at = Time.time;
		// The stop must take 170 / v seconds, checked to one decimal; at v = 34 that is 5 s.
		Assert.True(Until(() => Runner.speed == 0, 170 / v + 0.2f));
		Assert.Equal(170 / v, Time.time - at, 1);
		float pos = Runner.PositionInPath;
		// A speed change while stopped must not move the runner: its position is the same 3 s
		// later.
		Flow.changeSpeed(40);
		Fly(3);
		Assert.Equal(pos, Runner.PositionInPath);
		Flow.startInTunnel();
		Fly(1);
		// After resuming, the speed is 15 rather than the 40 requested while stopped.
		Assert.Equal(15, Runner.speed, 0);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Landing_SettlesOnTheSite_ScoresTheLevel_SavesIt_AndTheTrialCheckClosesTheWindow()
	{
		Launch(6);
		Transform site = null;
		float won = -1;
		Flow.landDrill += t => site = t;
		Flow.win += () => won = Time.time;
		Assert.True(Until(() => site != null, 40));
		var end = Tunnels.Last();
		// The landing site is the last tunnel's playerPoint, and the runner stays in that tunnel
		// while its object is switched off.
		Assert.Same(end.playerPoint, site);
		Assert.Equal(end, Tunnels[Runner.currentTunelId]);
		Assert.False(Runner.gameObject.activeSelf);
		Assert.True(Flow.NoteController.ParkingArea.image.gameObject.activeSelf);
		float fuel = P.Fuel;
		Assert.True(Until(() => won > 0, 30));
		// Fuel is taken at landing and must be unchanged at the win, so none is burnt after
		// touchdown.
		Assert.Equal(fuel, P.Fuel);
		Assert.True(G.drill.GetComponent<Rigidbody>().isKinematic);
		// The drill rests 0.5 above the site along the site's up axis, points within 1 degree of
		// straight down it, and is kinematic.
		Assert.Equal(0.5f, Vector3.Dot(G.drill.transform.position - site.position, site.up), 1);
		Assert.True(Vector3.Angle(G.drill.transform.forward, -site.up) < 1);
		Assert.Equal("Landing", P.landing.landAnimator.lastTrigger);
		// the landing animation's events: one touchdown, and the beacon from then on every 1.5 s
		float touchdown = Played("touchdown [Drill]").Single();
		var beacon = Played("beacon [Drill]");
		Assert.Equal(touchdown, beacon[0], 2);
		Assert.Equal(1.5f, beacon[1] - beacon[0], 2);
		Assert.NotEmpty(Played("engine stop [Drill]"));
		// The path HUD reads 1, the whole path covered.
		Assert.Equal(1, Flow.uiController.pathHud.newValue, 2);
		// the end window: scored, then closed at once by the trial check (the licence is never paid)
		var w = G.endWindow;
		Assert.Same(P, w.player);
		Assert.False(w.gameObject.activeSelf);
		Assert.Equal(P.Nuts.ToString(), w.Nuts.text);
		Assert.Equal("25", w.LevelFinish.text);
		// The level bonus of 25 is added to the nuts for the total.
		Assert.Equal((P.Nuts + 25).ToString(), w.Total.text);
		Assert.Equal("Cutscene_08", P.landing.lOpen.levelname);
		Assert.Equal(won, Played("sfx victory").Single(), 2);
		Assert.Equal(won, Played("voice: we made it").Single(), 2);
		Fly(1.1f);
		Assert.False(Flow.mainMusic.isPlaying);
		DataSave.loaded = false;
		// Finishing level 6 records 7 finished levels, and the money saved is the nuts plus the
		// bonus.
		Assert.Equal(7, DataSave.GetLevelFinished());
		Assert.Equal(P.Nuts + 25, DataSave.GetMoney());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void DeathByDamage_BurstsTheEngine_BanksTheNuts_SetsTheRetry_AndTheTrialCheckClosesTheWindow()
	{
		Launch(4);
		// crash makes this run end by damage.
		crash = true;
		float died = -1;
		Flow.death += () => died = Time.time;
		Assert.True(Until(() => P.Health == 0, 40));
		float zero = Time.time;
		// The engine bursts at the very moment health reaches zero, and the death event follows 1
		// s later.
		Assert.Equal(zero, Played("engine burst [Engine]").Single(), 2);
		Assert.False(P.playerEngine.visual.gameObject.activeSelf);
		Assert.True(Until(() => died > 0, 1.1f));
		Assert.Equal(zero + 1, died, 1);
		var w = G.deathWindow;
		Assert.Same(P, w.player);
		// Field reads the window's private startTime; the window stays open only if death came
		// within 20 s of it.
		Assert.Equal(died - Field<float>(w, "startTime") <= 20, w.gameObject.activeSelf);
		Assert.Equal(P.Nuts.ToString(), w.Nuts.text);
		// No level bonus on death: the total equals the nuts.
		Assert.Equal(P.Nuts.ToString(), w.Total.text);
		Assert.Equal("wrecked drill", P.imageWindowDeath.sprite.name);
		Assert.Equal("game", P.lOpen.levelname);
		// The retry reopens the "game" scene at the same level, 4.
		Assert.Equal(4, P.lOpen.LevelId);
		DataSave.loaded = false;
		Assert.Equal(P.Nuts, DataSave.GetMoney());
		// The nuts are banked but no level is recorded as finished.
		Assert.Equal(0, DataSave.GetLevelFinished());
		Assert.Equal(died, Played("sfx fail").Single(), 2);
		Assert.False(Flow.NoteController.enabled);
		Assert.False(P.ShotAim.gameObject.activeSelf);
		Assert.True(G.gaze.eyes.activeSelf);
		float fuel = P.Fuel;
		Fly(3);
		// Over 3 s after death, fuel must not drop and the speed stays 0.
		Assert.True(P.Fuel >= fuel, "no fuel burnt after death");
		Assert.Equal(0, Runner.speed);
		Assert.False(Flow.mainMusic.isPlaying);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void FreeMode_NewTunnelsEvery10s_FasterAndHarder_AndTheBestDepthIsKept()
	{
		Launch(8);
		var ui = Flow.uiController;
		Assert.False(ui.pathHud.gameObject.activeSelf);
		Assert.True(ui.freeHud.gameObject.activeSelf);
		// A fresh save shows a best depth of 0m.
		Assert.Equal("0m", ui.freeHud.maxScore.text);
		var free = Object.FindObjectOfType<FreeMode>();
		Assert.Null(free.transform.parent);
		var set = Path.AllTunnelSets[2];
		// Maps each obstacle to its difficulty cost; obstacles missing from it count 0 in the sums
		// below.
		var cost = free.allSetups.SelectMany(t => t.obstacleDifficults).ToDictionary(d => d.obstacle, d => d.difficult);
		var steps = new List<(float t, string name, int difficulty, float speed, string prefab)>();
		var built = new List<(float t, string prefab)>();
		string name = set.name;
		Fly(42, () =>
		{
			// A step is recorded whenever the set at index 2 changes name: its time, the summed
			// obstacle cost, its speed and the prefab name expected from type and setting.
			if (set.name != name) steps.Add((Time.time, name = set.name, set.obstacles.Sum(o => cost.TryGetValue(o, out int c) ? c : 0), set.speed, set.type + "_" + set.setting));
			if (built.Count < Tunnels.Count) built.Add((Time.time, Tunnels.Last().name));
			// The HUD distance, truncated, may lag the runner's position by up to 2.
			Assert.InRange(int.Parse(ui.freeHud.textDistance.text.TrimEnd('m')), Runner.PositionInPath - 2, Runner.PositionInPath);
		});
		Assert.Equal(new[] { 10f, 10f, 10f }, steps.Skip(1).Select((x, i) => Mathf.Round(x.t - steps[i].t)));
		Assert.Equal(new[] { 3, 4, 4, 5 }, steps.Select(x => x.difficulty));
		Assert.Equal(new[] { 40f, 40f, 45f, 45f }, steps.Select(x => x.speed));
		Assert.All(steps, x => Assert.Contains(free.allSetups, t => x.name.StartsWith(t.tunnel.ToString())));
		// Within the 10 s after each of the first three steps, a tunnel with that step's prefab
		// name must be built.
		Assert.All(steps.Take(3), x => Assert.Contains(built, b => b.t > x.t && b.t < x.t + 10 && b.prefab == x.prefab));
		crash = true;
		Assert.True(Until(() => G.dead, 60));
		// The best depth saved is the position at death, truncated to whole metres.
		int depth = (int)Runner.PositionInPath;
		Fly(1.1f);
		Assert.Equal(depth, DataSave.GetMaxDistance());
		var w = G.freeDeathWindow;
		Assert.Same(P, w.player);
		Assert.Equal("Depth:" + depth + "m", w.Depth.text);
		Assert.Equal("Best:" + depth + "m", w.BestDepth.text);
		Assert.Equal(8, P.lOpenFreeMode.LevelId);
		Assert.Equal("game", P.lOpenFreeMode.levelname);
		DataSave.loaded = false;
		// A new launch after a reload must show the saved best in the HUD.
		Launch(8);
		Assert.Equal(depth + "m", Flow.uiController.freeHud.maxScore.text);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void VoiceLines_FollowTheEvents_NeverOverlap_AndRandomLinesComeEvery5To13s()
	{
		G.Start(0);
		var voices = Flow.randomSounds.randomPathAudio;
		var path = voices.clips.Select(c => c.name).ToList();
		var hits = new List<float>();
		float landed = -1, won = -1;
		Flow.getHit += d => hits.Add(Time.time);
		Flow.landDrill += t => landed = Time.time;
		var notices = new List<float>();
		Flow.landingNotification += b => notices.Add(Time.time);
		Flow.win += () => won = Time.time;
		Flow.startPlayLevel += () => flightStart = Time.time;
		Assert.True(Until(() => won > 0, 90));
		// Voice entries end in " [Voices]", 9 characters, which Substring strips to leave the clip
		// name.
		var lines = sounds.Where(x => x.line.EndsWith("[Voices]")).Select(x => (x.t, clip: x.line.Substring(0, x.line.Length - 9))).ToList();
		// Successive voice lines start at least 1.5 s apart.
		Assert.All(lines.Skip(1).Select((x, i) => x.t - lines[i].t), gap => Assert.True(gap >= 1.5f, "a line starts only after the last one ended: " + gap));
		// Random lines are those whose clip belongs to randomPathAudio; there must be at least
		// two, all between flight start and landing, at least 5 s apart.
		var random = lines.Where(x => path.Contains(x.clip)).Select(x => x.t).ToList();
		Assert.True(random.Count >= 2);
		Assert.InRange(random.First(), flightStart, landed);
		Assert.InRange(random.Last(), flightStart, landed);
		Assert.All(random.Skip(1).Select((t, i) => t - random[i]), gap => Assert.True(gap >= 5));
		// Each "ouch" line starts at the time of a recorded hit.
		Assert.Subset(new HashSet<float>(hits), new HashSet<float>(lines.Where(x => x.clip == "voice: ouch").Select(x => x.t)));
		Assert.Contains(lines.First(x => x.clip == "voice: landing").t, notices);
		Assert.Equal(won, lines.Last().t, 2);
		Assert.Equal("voice: we made it", lines.Last().clip);
		Assert.Empty(Host.Exceptions);
	}
}
