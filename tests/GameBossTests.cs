/*
 * Flies each of the four boss levels until the boss exists, then plays the fight and checks how
 * the boss is hit, how its health counts down, when the fight and the way back start, and the
 * music and sounds around them. Reach hooks two flow events into the fight and back fields,
 * CountHits logs every hit with the boss's health at that moment, and Spawned finds pickups placed
 * near the craft. Both time fields start at -1, so a positive value means the event has fired.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using G = GameScene;

/// <summary>The four bosses, fought through their levels, with their health rules.</summary>
public class GameBossTests : LevelTest
{
	/// <summary>
	/// Both stay -1 until their flow event fires. fight keeps only the first start, while back is
	/// overwritten each time.
	/// </summary>
	float fight = -1, back = -1;
	/// <summary>
	/// Game time of each hit, in order, with the boss's currentHealth read right after it.
	/// </summary>
	readonly List<(float t, int health)> hits = new List<(float, int)>();

	/// <summary>Flies the level until its boss is built; the fight and the way back are timed.</summary>
	T Reach<T>(int level) where T : Boss
	{
		Launch(level);
		Flow.startBoss += () => { if (fight < 0) fight = Time.time; };
		Flow.startInTunnel += () => back = Time.time;
		T boss = null;
		Assert.True(Until(() => (boss = Object.FindObjectOfType<T>()) != null, 30));
		Fly(0.5f);
		Assert.True(fight < 0);
		return boss;
	}
	/// <summary>
	/// The health is read through reflection from the boss passed in, so a worm's hit records the
	/// whole group's health.
	/// </summary>
	void CountHits(Boss b, AimObject aim) { aim.Hit += () => hits.Add((Time.time, Field<int>(b, "currentHealth"))); }
	/// <summary>The bonus the boss's spawner put ahead of the craft, once the craft ran out.</summary>
	Bonus Spawned(Bonus.bonusType type, float seconds)
	{
		// Looks for a root bonus of the type within 40 m of the craft's capsule. It returns null
		// if none shows in time, and the callers assert against that.
		Bonus b = null;
		Until(() => (b = Object.FindObjectsOfType<Bonus>().FirstOrDefault(x => x.BonusType == type && x.transform.parent == null
			&& Vector3.Distance(x.transform.position, P.CapsuleColliderObj.position) < 40)) != null, seconds);
		return b;
	}

	/// <summary>
	/// Level 0. Nothing is triggered and the spawner stays off until the fight. Three hits take the
	/// health 2, 1, 0, and the return comes about 1 s after the last hit.
	/// </summary>
	[Fact]
	public void BellyBrain_FightsFromItsLair_TurnsAngryAt2of3_AndDiesBackIntoTheTunnel()
	{
		var b = Reach<BellyBrainBoss>(0);
		Assert.Null(b.MonsterAnimator.lastTrigger);
		Assert.False(b.fuelAndRocketSpawner.enabled);
		CountHits(b, b.bossAim);
		Assert.True(Until(() => fight > 0, 20));
		Assert.Equal("Brain Lair", SetNow);
		Assert.True(b.fuelAndRocketSpawner.enabled);
		// With no rockets and low fuel, the spawner drops a rocket and then, within 0.1 s more, a
		// fuel pickup.
		P.Rocket = 0;
		P.Fuel = 10;
		Assert.NotNull(Spawned(Bonus.bonusType.rocket, 0.6f));
		Assert.NotNull(Spawned(Bonus.bonusType.fuel, 0.1f));
		P.Fuel = 40;
		Assert.True(Until(() => Flow.mainMusic.clip == b.BossMusic, 0.5f));
		var acid = new HashSet<Rigidbody>();
		Assert.True(Until(() => hits.Count > 0, 20));
		Assert.Equal(BellyBrainBoss.timeSetupTypes.superAttack, Field<BellyBrainBoss.TimeSetups>(b, "currentTimeSetup").type);
		// Acid is gathered on every polled frame, so acid seen at any point in the fight counts.
		Assert.True(Until(() =>
		{
			acid.UnionWith(Object.FindObjectsOfType<Rigidbody>().Where(r => r.name == "Acid"));
			return b.bossAim.Lives == 0;
		}, 20));
		Assert.Equal(new[] { 2, 1, 0 }, hits.Select(h => h.health));
		Assert.Equal(3, Played("belly brain hurt").Count);
		Assert.NotEmpty(acid);
		Assert.Equal("Hit", b.MonsterAnimator.lastTrigger);
		Assert.Equal(0, Runner.speed);
		Assert.True(Until(() => back > 0, 1.1f));
		// Precision 1 rounds both values to one decimal, so back must be about 1 s after the last
		// hit.
		Assert.Equal(hits.Last().t + 1, back, 1);
		Assert.True(Until(() => Flow.mainMusic.clip.name == "music: deep caves", 0.5f));
		Fly(2);
		Assert.False(b.gameObject.activeSelf);
		Assert.True(Runner.speed > 10);
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Level 1. The first worm starts notActive and the other two start at none. A roar comes with
	/// the first kill.
	/// </summary>
	[Fact]
	public void WormGroup_WakesInItsNest_EachWormDiesTwice_AndTheLastOneOpensTheWay()
	{
		var b = Reach<BossWorm>(1);
		Assert.Equal(new[] { AimObject.aimStates.notActive, AimObject.aimStates.none, AimObject.aimStates.none }, b.worms.Select(w => w.wormsAim.myState));
		Assert.True(Until(() => b.worms.Any(w => w.wormsAnimators.lastTrigger == "Attack"), 3));
		foreach (var w in b.worms) CountHits(b, w.wormsAim);
		Assert.True(Until(() => fight > 0, 20));
		Assert.Contains(fight, Played("worms roar"));
		Assert.True(b.fuelAndRocketSpawner.enabled);
		Assert.True(Until(() => Flow.mainMusic.clip == b.BossMusic, 0.5f));
		Assert.True(Until(() => hits.Count == 1, 10));
		var first = b.worms.Single(w => w.dead);
		Assert.Equal("Death", first.wormsAnimators.lastTrigger);
		Assert.Contains(hits[0].t, Played("worms roar"));
		Assert.Equal(2, Played("worms roar").Count);
		var armed = new HashSet<AimObject>();
		float off = -1;
		int lives = -1;
		Assert.True(Until(() =>
		{
			// armed keeps every aim ever seen out of state none, so a worm that returns to none
			// still counts.
			armed.UnionWith(b.worms.Select(w => w.wormsAim).Where(a => a.myState != AimObject.aimStates.none));
			// off is the first frame the dead worm's collider is off, and lives is its life count
			// at that frame.
			if (off < 0 && !first.collider.enabled) { off = Time.time; lives = first.wormsAim.Lives; }
			return armed.Count == 3 && off > 0;
		}, 5.1f), "every worm armed after the first hit");
		Assert.Equal(hits[0].t + 2, off, 1);
		Assert.Equal(1, lives);
		Assert.True(first.wormsAim.simpleDestroy);
		Assert.True(Until(() => back > 0, 20));
		// Three worms killed twice each gives at least six hits. back matches the last hit to two
		// decimals, so the way opens at once.
		Assert.True(hits.Count >= 6, "two kills a worm");
		Assert.Equal(hits.Last().t, back, 2);
		Assert.All(b.worms, w => Assert.True(w.dead && w.destroyed));
		Assert.Equal(0, Runner.speed);
		Assert.True(Until(() => Flow.mainMusic.clip.name == "music: deep caves", 0.5f));
		Assert.True(Until(() => Runner.speed > 5, 1));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Golem_RisesInItsHall_AttacksWhereTheCraftIs_AndCrumblesAfter4HitsOnAnyWeakSpot()
	{
		var b = Reach<GolemBoss>(2);
		var hall = Tunnels.Last(t => t.mySet.boss);
		Assert.Null(b.transform.parent);
		// The golem faces back along its boss hall, within 0.1°.
		Assert.True(Vector3.Angle(b.transform.forward, -hall.transform.forward) < 0.1f);
		Assert.True(Until(() => b.aimListObject.Any(a => a.myState == AimObject.aimStates.notActive), 1.5f));
		foreach (var a in b.aimListObject) CountHits(b, a);
		Assert.True(Until(() => fight > 0, 20));
		Assert.Equal(fight, Played("golem wakes").Single(), 2);
		Assert.True(b.fuelAndRocketSpawner.enabled);
		Assert.Equal(hall.transform.forward, b.fuelAndRocketSpawner.forward);
		Assert.True(Until(() => Flow.mainMusic.clip == b.BossMusic, 0.5f));
		var attacks = new List<(int type, float dist)>();
		int swings = 0;
		Assert.True(Until(() =>
		{
			// Each new sound line containing "golem s" counts as one swing. The attack type and
			// the craft's distance from the golem's centre axis are taken on that frame.
			if (Played("golem s").Count > swings)
			{
				swings++;
				attacks.Add((b.GolemAnimator.GetInteger("AttackType"), Vector3.ProjectOnPlane(G.drill.transform.position - b.GolemCenterPoint.position, b.GolemCenterPoint.forward).magnitude));
			}
			return back > 0;
		}, 25));
		Assert.NotEmpty(attacks);
		// Closer than 27 only attack type 1 is allowed, otherwise a type above 1; for example, a
		// craft 30 from the axis must see type 2 or higher.
		Assert.All(attacks, a => Assert.True(a.dist < 27 ? a.type == 1 : a.type > 1, a.ToString()));
		Assert.Equal(new[] { 3, 2, 1, 0 }, hits.Select(h => h.health));
		// Every weak spot still has lives, so the four hits count on the boss and not on one spot.
		Assert.All(b.aimListObject, a => Assert.True(a.Lives > 0));
		Assert.Equal(4, Played("golem hurt").Count);
		Assert.Equal(hits.Last().t, Played("golem crumbles").Single(), 2);
		Assert.Equal("Death", b.GolemAnimator.lastTrigger);
		Assert.Equal(hits.Last().t + 1, back, 1);
		Assert.Equal("music: deep caves", Flow.mainMusic.clip.name);
		Assert.True(Until(() => Runner.speed > 5, 1));
		// switched off and on again once placed, it stays where it stands
		var at = b.transform.position;
		// Turning the object off and on again must not move it from where it was placed.
		b.gameObject.SetActive(false);
		b.gameObject.SetActive(true);
		Fly(0.3f);
		Assert.Equal(at, b.transform.position);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void RainDrop_IsChasedThroughItsCycle_BombsAndStreams_AndLetsThePathOutAfter2Hits()
	{
		var b = Reach<RainDropBoss>(3);
		b.aimObject.doNotActiveAfterHit = false;
		// The drop stays parked, with its spawner off, until the fight starts.
		Vector3 parked = b.transform.position;
		Fly(1);
		Assert.Equal(parked, b.transform.position);
		Assert.False(b.fuelAndRocketSpawner.enabled);
		bool cycle = false, stream = false;
		float outOfCycle = -1;
		// cycle and outOfCycle record the loop tunnel's events, and starts shows that the fight
		// begins only once.
		Flow.startCycleTunnel += () => cycle = true;
		Flow.offTunnelCycle += () => outOfCycle = Time.time;
		CountHits(b, b.aimObject);
		int starts = 0;
		Flow.startBoss += () => starts++;
		Assert.True(Until(() => fight > 0, 20));
		Assert.True(cycle);
		Assert.Equal(1, starts);
		Assert.True(b.fuelAndRocketSpawner.enabled);
		Assert.True(Until(() => Flow.mainMusic.clip == b.BossMusic, 0.5f));
		float speed = Runner.speedIWant;
		Fly(2);
		// After 2 s the drop must be farther from its parking spot than 1.5 s of flight; for
		// example, at a speed of 40 that is 60 m.
		Assert.True(Vector3.Distance(parked, b.transform.position) > speed * 1.5f, "the drop runs ahead");
		// stream is evaluated before the hit count on every frame, so it latches as soon as the
		// water stream is seen active.
		Assert.True(Until(() => (stream |= b.WaterStream.gameObject.activeSelf) && hits.Count == 1, 20));
		Assert.NotEmpty(Played("water shot"));
		Assert.NotEmpty(Played("water stream"));
		Assert.Equal(1, hits[0].health);
		Assert.NotNull(Field<Coroutine>(b, "middle"));
		Assert.True(Until(() => hits.Count == 2, 20));
		Assert.Equal(0, hits[1].health);
		Assert.Equal(AimObject.aimStates.none, b.aimObject.myState);
		// The aim still reports 2 lives after both hits, while the boss's health is 0.
		Assert.Equal(2, b.aimObject.Lives);
		Assert.Equal("Death", b.animator.lastTrigger);
		Assert.True(Until(() => outOfCycle > 0, 3));
		Assert.Equal(hits.Last().t + 1, outOfCycle, 1);
		Assert.Equal("music: deep caves", Flow.mainMusic.clip.name);
		// The path keeps moving above 30, while in the other boss fights the runner's speed falls
		// to 0.
		Assert.True(Runner.speed > 30, "the path never stopped");
		Assert.True(Until(() => !b.gameObject.activeSelf, 5.1f));
		// The drop switches off 5 s after the cycle ends, to a tenth of a second.
		Assert.Equal(outOfCycle + 5, Time.time, 1);
		Assert.Equal(2, hits.Count);
		Assert.True(Until(() => SetNow == "Still Water", 15));
		Assert.Empty(Host.Exceptions);
	}
}
