/*
 * Plays levels in flight and checks the countdown and engine hand-over, how tunnels are built and
 * retired, path speeds and fog, HUD values, steering by gaze, damage from obstacles, bombs and
 * water, pickups and the rocket lock-on cycle. Each test starts a level, hooks flow events that
 * record what happens with its game time, flies for a while and then asserts on those records, the
 * played sounds and the scene. Every test ends by checking that the host caught no exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using G = GameScene;

/// <summary>The level start, the flight, obstacles and hits, pickups and rockets.</summary>
public class GameFlightTests : LevelTest
{
	/// <summary>
	/// Starts level 0 without Launch so the countdown can be watched from before the flight begins.
	/// The flightStart handler is added here instead.
	/// </summary>
	[Fact]
	public void LevelStart_CountsDown321Go_StartsTheEngine_AndHandsOverTheControlsAfter2s()
	{
		G.Start(0);
		float marked = -1;
		Flow.startPlayMarker += () => marked = Time.time;
		Flow.startPlayLevel += () => flightStart = Time.time;
		var drill = G.drill.GetComponent<Rigidbody>();
		var images = new List<string>();
		Assert.True(Until(() =>
		{
			var img = Flow.NoteController.CenterImage;
			// A sprite name is added only when it differs from the last one, so each countdown
			// image counts once however many frames it shows.
			if (img.gameObject.activeInHierarchy && (images.Count == 0 || images.Last() != img.sprite.name)) images.Add(img.sprite.name);
			return flightStart > 0;
		}, 6));
		Assert.Equal(new[] { "3", "2", "1", "GO!" }, images);
		// The play marker fires 2 s before the flight starts, to a tenth of a second.
		Assert.Equal(2f, flightStart - marked, 1);
		var count = new[] { "sfx three", "sfx two", "sfx one", "sfx go" }.Select(s => Played(s).Single()).ToList();
		// Each count sound plays once, and the list must already be in time order.
		Assert.Equal(count.OrderBy(t => t), count);
		Assert.Equal(marked, Played("engine start [Drill]").Single(), 2);
		Assert.Null(G.startMarker.GetComponent<Collider>());
		Assert.False(G.gaze.eyes.activeSelf);
		Assert.Equal(0, G.startMarker.VanishList[0].GetComponent<UnityEngine.UI.Text>().color.a);
		// 1.9 s into the flight the runner moves but the drill body is still kinematic; by 2.1 s
		// it is not.
		Fly(1.9f);
		Assert.True(drill.isKinematic);
		Assert.True(Runner.speed > 0);
		Fly(0.2f);
		Assert.False(drill.isKinematic);
		Assert.Equal(flightStart, Played("engine loop [Drill]").Single(), 1);
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Maps the needle's z angle to the range -180..180; for example, 350° gives -10.
	/// </summary>
	static float Needle(SphereHud d) { float z = d.healthImage.transform.localEulerAngles.z; return z > 180 ? z - 360 : z; }

	[Fact]
	public void Flight_BuildsAndRetiresTunnels_FollowsThePathAndTheGaze_AndKeepsTheHudUpToDate()
	{
		Launch(0);
		// the HUD panel, turned at 0.3 s to the head's view (the start marker) and tilted 20° below it
		var hud = GameObject.Find("HUD").transform;
		var toMarker = (G.startMarker.transform.position - G.gaze.head.transform.position).normalized;
		// Precision 0 rounds the angle to a whole degree, so it must lie within half a degree of
		// 20.
		Assert.Equal(20, Vector3.Angle(hud.forward, toMarker), 0);
		Assert.True(hud.forward.y < toMarker.y);
		var ui = Flow.uiController;
		var notes = new HashSet<string>();
		var speeds = new Dictionary<string, float>();
		var fogs = new Dictionary<string, float>();
		float skyGoneAt = -1, fuel = P.Fuel;
		int drops = 0;
		bool shook = false, fogTurned = true;
		var fog = Object.FindObjectOfType<FakeFog>().transform;
		Assert.Same(Path.skyMaterial, RenderSettings.skybox);
		// Every frame of the 24 s flight records the notices shown, whether the head's parent has
		// moved off its rest position, whether the fake fog matches the head's rotation, where the
		// skybox went, speed and fog end per set, and single-unit fuel drops.
		Fly(24, () =>
		{
			var n = Flow.NoteController;
			if (n.NotificationPanel.gameObject.activeInHierarchy) notes.Add(n.textBox.text);
			if (n.CenterImage.gameObject.activeInHierarchy) notes.Add(n.CenterImage.sprite.name);
			shook |= G.gaze.head.transform.parent.localPosition != Vector3.zero;
			fogTurned &= Quaternion.Angle(fog.rotation, G.gaze.head.transform.rotation) < 0.1f;
			if (skyGoneAt < 0 && RenderSettings.skybox == null) skyGoneAt = Runner.PositionInPath;
			speeds[SetNow] = Runner.speed;
			fogs[SetNow] = RenderSettings.fogEndDistance;
			// Counts only frames where fuel fell by exactly one; any other change just moves the
			// baseline.
			if (P.Fuel == fuel - 1) drops++;
			fuel = P.Fuel;
		});
		// tunnels: built up to 300 m ahead, retired 300 m behind, pooled objects reused
		Assert.InRange(Tunnels.Last().startPointCoordinate - Runner.PositionInPath, 295, 500);
		Assert.True(Tunnels[Tunnels.Count - 2].startPointCoordinate - Runner.PositionInPath < 300);
		// Every tunnel before the current one is inactive, listed more than once, or no more than
		// 300.5 m behind the runner.
		Assert.All(Tunnels.Take(Runner.currentTunelId), t => Assert.True(!t.gameObject.activeSelf || Tunnels.Count(x => x == t) > 1 || Runner.PositionInPath - t.startPointCoordinate <= 300.5f));
		Assert.False(Tunnels[0].gameObject.activeSelf && Tunnels.Count(x => x == Tunnels[0]) == 1);
		// Repeated entries in the list show that pooled tunnel objects come back.
		Assert.True(Tunnels.Distinct().Count() < Tunnels.Count);
		// the path: the runner walks it, each set brings its speed and fog
		Assert.Equal("Rockfall", SetNow);
		// Each set keeps the last speed seen in it, rounded to whole units.
		Assert.Equal(40, speeds["Upper Caves"], 0);
		Assert.Equal(35, speeds["Narrow Pass"], 0);
		Assert.Equal(45, Runner.speed, 0);
		Assert.InRange(fogs["Narrow Pass"], 177, 179);
		Assert.InRange(fogs["Rockfall"], 209, 211);
		var tunnel = Tunnels[Runner.currentTunelId];
		var axis = Vector3.ProjectOnPlane(G.drill.transform.position - tunnel.transform.position, tunnel.transform.forward);
		Assert.True(axis.magnitude < tunnel.TunnelR, "the craft stays in the tunnel");
		// notices, shake, projection, fake fog, skybox
		Assert.Superset(new HashSet<string> { "Level 1: Stone Caves", "Upper Caves", "Fork", "small tunnel ahead", "Narrow Pass", "Danger Ahead!!!" }, notes);
		// a notice that comes while the last one fades in is shown in full too
		Flow.NoteController.HideUpNotification();
		Flow.simpleNotification("Attention!", 2);
		Fly(0.2f);
		Flow.simpleNotification("Danger Ahead!!!", 2);
		Fly(0.6f);
		// The second notice, sent 0.2 s into the first one's fade-in, is at full alpha 0.6 s
		// later.
		Assert.Equal(1, Flow.NoteController.textBox.color.a);
		Assert.True(shook);
		Assert.True(fogTurned);
		// Entry [0, 2] of the camera's projection matrix is the horizontal off-centre term,
		// checked to three decimals.
		Assert.Equal(-0.25f, G.gaze.camera.projectionMatrix[0, 2], 3);
		Assert.InRange(skyGoneAt, 150, 170);
		Assert.False(P.HideSkyBoxInTheHole.gameObject.activeSelf);
		// HUD: progress with its icons, dials, counters, lamp
		var bar = ui.pathHud;
		// The ship icon maps progress without loops onto -100..100; for example, half the path
		// puts it at 0.
		float x = (Runner.PositionInPathWithOutLoops / Path.AllPathDistanceWithOutLoops) * 200 - 100;
		Assert.Equal(x, bar.ship.localPosition.x, 0);
		// Set marks use the same mapping over the full path length; for example, set 5 starting at
		// 920 of 1420 m sits at about 29.6.
		Assert.Equal(Path.AllTunnelSets[5].pathStart / Path.AllPathDistance * 200 - 100, bar.important.transform.GetChild(0).localPosition.x, 2);
		Assert.Equal(Path.AllTunnelSets[3].pathStart / Path.AllPathDistance * 200 - 100, bar.lessImportant.transform.GetChild(0).localPosition.x, 2);
		// The dials map health 0..100 and fuel 0..50 onto -90..90 degrees; for example, fuel 10
		// gives -54°.
		Assert.Equal(P.Health / 100 * 180 - 90, Needle(ui.healthHud), 1);
		// The 24 s flight must show 20 to 24 single-unit fuel drops, about one each second.
		Assert.InRange(drops, 20, 24);
		Assert.Equal(P.Fuel / 50 * 180 - 90, Needle(ui.fuelHud), 1);
		Assert.True(P.Nuts > 0);
		Assert.Equal(P.Nuts.ToString(), ui.nutText.text);
		Assert.Equal(P.Rocket.ToString(), ui.rocketText.text);
		P.Fuel = 9;
		Assert.True(Until(() => ui.fuelHud.lamp.sprite == ui.fuelHud.OnLamp, 1.5f));
		Assert.NotEmpty(Played("FuelDial lamp beep"));
		// steering: the craft goes where the head looks
		var cam = P.CameraParent;
		// Looks 30° right and then 30° left of the camera parent's forward for 90 frames each. The
		// drill must end up more than 3 units toward that side of the capsule.
		for (int side = 1; side >= -1; side -= 2)
		{
			for (int i = 0; i < 90; i++) { G.gaze.LookAlong(Quaternion.AngleAxis(side * 30, cam.up) * cam.forward); Host.Frame(); }
			Assert.True(side * Vector3.Dot(G.drill.transform.position - P.CapsuleColliderObj.position, cam.right) > 3, "steered to side " + side);
		}
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Obstacles_ThrownStones_HitsByAngle_Bombs_Water_AndLowHealth()
	{
		var hits = new List<(float t, float damage, float health)>();
		var fly = new List<NotificationController.flyNotificationTypes>();
		// fly3 sets crash, which Until and Fly pass to every step, and hooks the hit and notice
		// events into the lists. It is called again after the second Launch.
		System.Action fly3 = () =>
		{
			crash = true;
			Flow.getHit += d => hits.Add((Time.time, d, P.Health));
			Flow.flyNotification += (p, t) => fly.Add(t);
		};
		// the lava depths: stones thrown back at the craft, bombs, rocks
		Launch(2);
		fly3();
		float thrown = -1;
		Until(() =>
		{
			var stone = Object.FindObjectsOfType<Rigidbody>().FirstOrDefault(r => r.name.StartsWith("Stone_Lava1Dynamic") && r.velocity != Vector3.zero);
			// Taken once: the angle between the first moving stone's velocity and the backward
			// direction of its parent.
			if (thrown < 0 && stone) thrown = Vector3.Angle(stone.velocity, -stone.transform.parent.forward);
			// Runs until a stone has been seen and a 20-damage hit has come in.
			return thrown >= 0 && hits.Any(h => h.damage == 20);
		}, 25);
		Assert.InRange(thrown, 0, 1);
		// Every hit other than 20 deals 0 to 30 damage and happens at the time a drill hit sound
		// played.
		Assert.All(hits.Where(h => h.damage != 20), h => Assert.InRange(h.damage, 0, 30));
		Assert.All(hits.Where(h => h.damage != 20), h => Assert.Contains(h.t, Played("drill hit [Drill]")));
		Assert.NotEmpty(Played("bomb burst [Bomb]"));
		// The times of the bomb burst sounds match the times of the 20-damage hits, in order.
		Assert.Equal(Played("bomb burst [Bomb]"), hits.Where(h => h.damage == 20).Select(h => h.t));
		// Each hit brings exactly one Damage notice.
		Assert.Equal(hits.Count, fly.Count(f => f == NotificationController.flyNotificationTypes.Damage));
		// the old pipes: water, and low health until the end
		hits.Clear();
		fly.Clear();
		Launch(1);
		fly3();
		bool warned = false, smoke = false;
		Assert.True(Until(() =>
		{
			// warned and smoke latch once seen, and the loop ends when the craft dies within 40 s.
			warned |= Flow.NoteController.TextCenter.text == "Low Health" && Flow.NoteController.CriticalDamage.image.gameObject.activeSelf;
			smoke |= P.particlesBlack.gameObject.activeSelf && !P.particlesWhite.gameObject.activeSelf && G.drill.engine.clip == G.drill.engineBad;
			return G.dead;
		}, 40));
		Assert.Contains(NotificationController.flyNotificationTypes.WaterDamage, fly);
		Assert.Equal(hits.Count, fly.Count(f => f == NotificationController.flyNotificationTypes.Damage || f == NotificationController.flyNotificationTypes.WaterDamage));
		// The damaged engine sound plays at the first hit that leaves health under 30.
		Assert.Contains(hits.First(h => h.health < 30).t, Played("engine damaged [Drill]"));
		Assert.True(warned);
		Assert.True(smoke);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Pickups_RepairFuelNutsRockets_WithTheirNoticesAndSounds()
	{
		Launch(0);
		var got = new List<(string, float, float)>();
		var fly = new List<string>();
		// Each pickup event is logged with its amount and the value after it. Zero-rocket events
		// and Damage notices are skipped so that the two lists line up.
		Flow.getFuel += a => got.Add(("AddFuel", a, P.Fuel));
		Flow.getHealth += a => got.Add(("AddHealth", a, P.Health));
		Flow.getNut += a => got.Add(("AddNut", a, P.Nuts));
		Flow.getRocket += a => { if (a > 0) got.Add(("AddRocket", a, P.Rocket)); };
		Flow.flyNotification += (p, t) => { if (t != NotificationController.flyNotificationTypes.Damage) fly.Add(t.ToString()); };
		Fly(24);
		// Events and notices must form the same sequence, and all four kinds must show up.
		Assert.Equal(got.Select(g => g.Item1), fly);
		Assert.Equal(new[] { "AddFuel", "AddHealth", "AddNut", "AddRocket" }, fly.Distinct().OrderBy(f => f));
		// Fixed amounts per kind: fuel 15, health 25, nuts 3, rockets 2.
		var amount = new Dictionary<string, float> { { "AddFuel", 15 }, { "AddHealth", 25 }, { "AddNut", 3 }, { "AddRocket", 2 } };
		Assert.All(got, g => Assert.Equal(amount[g.Item1], g.Item2));
		Assert.All(got.Where(g => g.Item1 == "AddFuel"), g => Assert.InRange(g.Item3, 1, 50));
		// One repair of 25 must leave health at exactly 100.
		Assert.Contains(("AddHealth", 25f, 100f), got);
		// Three nuts per nut notice must give the total; for example, 4 notices give 12, so the
		// count began at zero.
		Assert.Equal(3 * fly.Count(f => f == "AddNut"), P.Nuts);
		Assert.Equal(P.Nuts.ToString(), Flow.uiController.nutText.text);
		Assert.Equal(P.Rocket.ToString(), Flow.uiController.rocketText.text);
		Assert.Equal(got.Count, Played("sfx bonus [Sfx bonus]").Count);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Rockets_LockOn_Fly_Explode_AndReArm()
	{
		Launch(0);
		P.Rocket = 1;
		AimObject aim = null;
		// With one rocket, the first target that becomes active is the locked one.
		Assert.True(Until(() => (aim = Object.FindObjectsOfType<AimObject>().FirstOrDefault(a => a.myState == AimObject.aimStates.active)) != null, 20));
		float locked = Time.time;
		// Locking spends the rocket, so the count and its text drop to 0 and the cursor shows the
		// no-rocket material.
		Assert.Equal(0, P.Rocket);
		Assert.Equal("0", Flow.uiController.rocketText.text);
		Assert.Same(P.CursorNoRocket, P.ShotAim.GetComponent<MeshRenderer>().sharedMaterial);
		Assert.True(aim.AimActiveObject.gameObject.activeSelf);
		Assert.False(aim.AimNotActiveObject.gameObject.activeSelf);
		Assert.Equal(locked, Played("sfx buttonPlay").Last(), 2);
		Assert.True(Until(() => aim.myState == AimObject.aimStates.destroyShot, 0.5f));
		// The target's state turns to destroyShot 0.2 s after the lock, when the rocket launches
		// near the drill.
		Assert.Equal(locked + 0.2f, Time.time, 1);
		var rocket = GameObject.Find("Simple");
		Assert.True(Vector3.Distance(rocket.transform.position, G.drill.transform.position) < 3);
		Assert.Equal(Time.time, Played("rocket launch [Simple]").Single(), 2);
		// near keeps the closest the rocket came to the target until the target's lives fall to 1.
		float near = float.MaxValue;
		Assert.True(Until(() => { near = Mathf.Min(near, Vector3.Distance(rocket.transform.position, aim.transform.position)); return aim.Lives == 1; }, 1));
		Assert.True(near < 2, "the rocket reaches the target: " + near);
		// The hit lands about 0.6 s after the launch.
		Assert.Equal(0.6f, Time.time - locked - 0.2f, 1);
		Assert.False(rocket.activeSelf);
		Assert.Equal(AimObject.aimStates.destroy, aim.myState);
		Assert.True(aim.Explosion.gameObject.activeSelf);
		Assert.Equal(Time.time, Played("explosion [StoneAimObject]").Single(), 2);
		Assert.True(Until(() => aim.myState == AimObject.aimStates.notActive, 5.1f), "re-armed within 5 s");
		// Once rockets are back, the cursor returns to its can-fire material.
		Assert.True(Until(() => P.Rocket > 0, 10));
		Assert.Same(P.CursorCanFire, P.ShotAim.GetComponent<MeshRenderer>().sharedMaterial);
		Assert.Empty(Host.Exceptions);
	}
}
