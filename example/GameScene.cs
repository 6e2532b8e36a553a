/*
 * Builds the level scene's objects and wires them together, then plays a level with a scripted
 * head. Build creates the HUD, notifications, voices, player rig, drill, path runner and
 * MainFlowController, and keeps the windows, start marker and Gaze in static fields for the run.
 * Play reads the arguments, Start loads "game" and hooks the flow's events into flags and lists,
 * and Step repeats Steer, Host.Frame and Watch. Steer calls Choose every sixth frame to pick a
 * focus and then turns the head. Watch gathers notices, Report prints them and clears them, and
 * Final prints the windows and save data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using NC = NotificationController;

/// <summary>
/// The level scene "game" as its scene file holds it, and a player for it: the head looks at the start
/// marker, then ahead along the path, puts the reticle on a target while it has rockets and on pickups,
/// and steers around obstacles (or into them with `crash`). Usage: game 1..8 | free [crash]
/// </summary>
public static class GameScene
{
	/// <summary>
	/// Start sets this from the loaded scene; Step stops early once it is destroyed.
	/// </summary>
	public static MainFlowController flow;
	public static PlayerController player;
	public static DrillController drill;
	public static Gaze gaze;
	public static StartGameMarker startMarker;
	/// <summary>
	/// Build stores the windows and Final reads them.
	/// </summary>
	public static EndWindowParametrs endWindow, deathWindow, freeDeathWindow;
	/// <summary>Set by the flow's own events: landing run begun, end window reached (win), death.</summary>
	public static bool landed, won, dead, crash;
	/// <summary>What the head is doing: "start marker", "ahead", "target", "pickup", "obstacle".</summary>
	public static string focusKind = "start marker";
	/// <summary>
	/// The object Choose picked; when it is null or inactive, Steer looks at Ahead().
	/// </summary>
	static Transform focus;
	/// <summary>
	/// gazeDir carries over between frames, so the head turns gradually; dodge is added to the aim
	/// point.
	/// </summary>
	static Vector3 gazeDir = Vector3.forward, dodge;
	static int frames;
	/// <summary>
	/// Watch latches these with |= and Report clears them, so each status line tells whether they
	/// happened since the previous line.
	/// </summary>
	static bool lamp, shook;
	/// <summary>
	/// seen holds each notice once; fly keeps repeats so that Report can count them.
	/// </summary>
	static readonly List<string> seen = new List<string>(), fly = new List<string>();

	// ---------------- the scene ----------------
	public static void Build()
	{
		// Prefabs are built only when the boss icon cannot be loaded.
		if (Resources.Load("PathICO/bossICO") == null) GamePrefabs.Register();
		Kit.Obj("SyranexTrial").Add<SyranexTrial2>();
		LevelOpen endOpen, deathOpen, freeOpen;
		// The out parameter hands back the window button's LevelOpen: endOpen goes to Landing, and
		// the death ones go to PlayerController.
		endWindow = Window("EndWindow", "Level complete!", false, out endOpen);
		deathWindow = Window("DeathWindow", "Mission aborted", false, out deathOpen);
		freeDeathWindow = Window("FreeModeDeathWindow", "Free run over", true, out freeOpen);
		var deathPicture = Kit.Image(deathWindow.transform, "Picture", "wrecked drill");
		var fade = Kit.Obj("Fade").Add<Fade>();
		var sfx = Kit.Obj("Sounds");
		// One element per musicTypes value, each with its own child audio source.
		sfx.Add<MusicByType>(m => m.musicElements = ((MusicByType.musicTypes[])Enum.GetValues(typeof(MusicByType.musicTypes)))
			.Select(t => new MusicByType.MusicElement { type = t, audio = Kit.Audio(Kit.Obj("Sfx " + t, sfx.transform), "sfx " + t, 0.5f) }).ToList());

		var hud = Kit.Obj("HUD");
		var label = Kit.Text(hud.transform, "LevelLabel");
		var ui = hud.Add<UIController>(u =>
		{
			// The ship marker moves between x -100 and x 100.
			u.pathHud = Kit.Child<PathHud>(hud.transform, "PathBar", p =>
			{
				p.startXPosition = -100; p.endXPosition = 100;
				p.ship = Kit.Image(p.transform, "Ship", "ship marker").transform;
				p.important = Kit.Obj("BossIcons", p.transform); p.lessImportant = Kit.Obj("TunnelIcons", p.transform);
			});
			u.freeHud = Kit.Child<FreeHud>(hud.transform, "FreeHud", f => { f.maxScore = Kit.Text(f.transform, "Best"); f.textDistance = Kit.Text(f.transform, "Distance"); });
			u.healthHud = Dial(hud.transform, "HealthDial");
			u.fuelHud = Dial(hud.transform, "FuelDial");
			u.nutText = Kit.Text(hud.transform, "Nuts", "0");
			u.rocketText = Kit.Text(hud.transform, "Rockets");
		});
		// The free HUD starts hidden; Report shows path percent or depth depending on which HUD is
		// active.
		ui.freeHud.gameObject.SetActive(false);

		var nGo = Kit.Obj("Notifications");
		var notes = nGo.Add<NC>(n =>
		{
			n.NotificationPanel = Kit.Obj("TopPanel", nGo.transform).transform;
			n.textBox = Kit.Text(n.NotificationPanel, "Text");
			n.TextCenter = Kit.Text(nGo.transform, "CenterText");
			n.CenterImage = Kit.Image(nGo.transform, "CenterImage");
			n.GameStartSprites = new[] { "3", "2", "1", "GO!" }.Select(Kit.Sprite).ToList();
			n.SmallTunnelNotification = Kit.Sprite("small tunnel ahead");
			n.MonsterNotification = Kit.Sprite("monster ahead");
			// FlyPanel builds one panel for each flyNotificationTypes value.
			n.flyNotifications = ((NC.flyNotificationTypes[])Enum.GetValues(typeof(NC.flyNotificationTypes)))
				.Select(t => new NC.FlyNotificationViews { type = t, panel = FlyPanel(nGo.transform, t) }).ToList();
			n.CriticalDamage = Kit.Child<BlinkingImage>(nGo.transform, "CriticalDamage", b => b.image = Kit.Image(b.transform, "Image", "critical damage"));
			n.ParkingArea = Kit.Child<BlinkingImage>(nGo.transform, "ParkingArea", b => b.image = Kit.Image(b.transform, "Image", "parking area"));
		});

		var vGo = Kit.Obj("Voices");
		var voices = vGo.Add<RandomSoundsAfterTime>(r =>
		{
			r.randomPathAudio = GamePrefabs.Voices(vGo, "voice: keep drilling", "voice: what a cave", "voice: hear that?");
			// c wraps a single 1.5 s clip in a list.
			Func<string, List<AudioClip>> c = s => new List<AudioClip> { Kit.Clip("voice: " + s, 1.5f) };
			r.landingSound = c("landing"); r.lowFuel = c("low fuel"); r.fire = c("fire!"); r.rocket = c("rockets!"); r.repare = c("repaired");
			r.HitVoice = c("ouch"); r.criticalDamage = c("critical damage"); r.Happy = c("yeah!"); r.Win = c("we made it"); r.Lose = c("we lost it");
		});

		// the player rig: follower with the play area, camera parent with the head, reticle, drill
		var rig = Kit.Obj("Player");
		var fol = Kit.Child<ObjectFolower>(rig.transform, "Follower", f => f.distance = 20);
		// Direction 2 is the z axis. A height of 40 equals twice the radius, so the capsule is in
		// effect a sphere of radius 20.
		var area = Kit.Child<CapsuleCollider>(fol.transform, "PlayArea", c => { c.direction = 2; c.radius = 20; c.height = 40; c.isTrigger = true; });
		var camParent = Kit.Obj("CameraParent", rig.transform);
		var tield = Kit.Child<TieldTest>(camParent.transform, "Tield", t => t.enabled = false);
		var shake = Kit.Obj("Shake", camParent.transform);
		// The Gaze is built under Shake, the transform that ShakeEffectController moves.
		gaze = new Gaze(shake.transform, Vector3.zero);
		Kit.Obj("Up", gaze.head.transform).tag = "myUp";
		// The HUD keeps 20° below the head; Play prints the angle it measures.
		hud.Add<MoveAngleDown>(m => { m.rightTransform = gaze.head.transform; m.angle = 20; });
		gaze.head.Add<CameraMove>(m => { m.left = -0.25f; m.right = 0.15f; });
		Kit.Child<FakeFog>(camParent.transform, "FakeFog", f => f.camObject = gaze.head.transform);
		// The reticle sits 8 ahead of the camera parent. Report reads its material name to show
		// when rockets are out.
		var shot = Kit.Visual("ShotAim", camParent.transform, new Vector3(0, 0, 8));
		var canFire = Kit.Mat("cursor: can fire");
		shot.GetComponent<MeshRenderer>().material = canFire;
		var dGo = Kit.Obj("Drill", rig.transform);
		// The drill starts kinematic; Steer tests that flag to choose between snapping the head
		// and steering by the reticle.
		dGo.Add<Rigidbody>(r => { r.mass = 100; r.drag = 25; r.angularDrag = 20; r.useGravity = false; r.isKinematic = true; });
		dGo.Add<SphereCollider>(c => c.radius = 1.5f);
		// The force stays off until Landing uses it, with power 2000.
		var force = dGo.Add<ConstantForce>(c => c.enabled = false);
		var view = Kit.Visual("DrillView", dGo.transform);
		var white = GamePrefabs.Particles("WhiteSmoke", dGo.transform, true);
		var black = GamePrefabs.Particles("BlackSmoke", dGo.transform, true);
		var dust = GamePrefabs.Particles("LandingDust", dGo.transform, true);
		// Black smoke and dust start inactive; Report mentions black smoke once it is active.
		black.SetActive(false);
		dust.SetActive(false);
		var eGo = Kit.Obj("Engine", dGo.transform);
		var engine = eGo.Add<SimpleBomb>(b =>
		{
			b.visual = Kit.Visual("EngineBlock", eGo.transform).transform;
			b.explosion = GamePrefabs.Particles("EngineBurst", eGo.transform, false).GetComponent<ParticleSystem>();
			b.burstSound = Kit.Audio(eGo, "engine burst", 2);
		});
		var dc = dGo.Add<DrillController>(d =>
		{
			d.ParticleExample = GamePrefabs.HitSparks; d.objectFolower = fol.transform; d.ColliderArea = area;
			d.Hit = Kit.Audio(dGo, "drill hit", 0.5f);
			d.engine = Kit.Audio(dGo, "engine loop", 4); d.engine.loop = true;
			d.engineOn = Kit.Audio(dGo, "engine start", 2); d.engineOff = Kit.Audio(dGo, "engine stop", 2);
			// Engine pitch rises from 0.8 at 0 to 1.5 at 1.
			d.enginePitchByVelocity = new AnimationCurve(new Keyframe(0, 0.8f), new Keyframe(1, 1.5f));
			d.engineNormal = d.engine.clip; d.engineBad = Kit.Clip("engine damaged", 4);
		});
		// The drill's "Landing" animation: its events sound the touchdown and start the repeating beacon.
		dGo.Add<PlaySoundSimple>(p => p.audio = Kit.Audio(dGo, "touchdown", 1));
		dGo.Add<PlaySoundsLoop>(p => { p.audio = Kit.Audio(dGo, "beacon", 0.3f); p.timeLoop = 1.5f; });
		var landing = dGo.Add<Landing>(l =>
		{
			l.drillSpeed = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0.3f));
			l.EndWindow = endWindow.transform; l.lOpen = endOpen; l.downCamera = gaze.head.transform; l.tieldObject = tield.transform;
			l.constantForce = force; l.constantForcePower = 2000; l.particlesLand = dust.transform; l.landAnimator = dGo.Add<Animator>(a => a.events["Landing"] = new[] { "Play", "StartPlay" });
		});
		// The start marker sits 15 ahead and 2 up, and fills after 1.5 s of gaze.
		var sm = Kit.Obj("StartMarker", rig.transform, new Vector3(0, 2, 15));
		var startText = Kit.Text(sm.transform, "StartText", "Look here to start the drill");
		var marker = GazeMarker(sm, 1.5f);
		startMarker = sm.Add<StartGameMarker>(s =>
		{
			s.sMarker = marker; s.VanishList = new List<Transform> { startText.transform };
			// Steer keeps looking at the marker only while it has a Collider, and its BoxCollider
			// is the one listed here.
			s.DestroyColliderList = new List<Collider> { sm.GetComponent<BoxCollider>() };
		});
		var pc = rig.Add<PlayerController>(p =>
		{
			p.CameraParent = camParent.transform; p.CameraLook = gaze.head.transform; p.CapsuleColliderObj = area.transform;
			p.AimObject = Kit.Visual("AimMarker", rig.transform).transform; p.DrillView = view.transform; p.Drill = dGo.transform;
			p.ShotAim = shot.transform; p._ObjectFolower = fol; p.landing = landing; p.tield = tield; p.TieldObject = tield.transform;
			p.HideSkyBoxInTheHole = Kit.Visual("SkyHole", null, new Vector3(0, 0, -30)).transform;
			p.eyeObject = gaze.eyes.transform; p.particlesWhite = white.transform; p.particlesBlack = black.transform;
			p.DeathWindow = deathWindow.transform; p.DeathWindowInFreeMode = freeDeathWindow.transform; p.lOpen = deathOpen; p.lOpenFreeMode = freeOpen;
			p.playerEngine = engine; p.endWindowIfFuelOver = Kit.Sprite("empty fuel tank"); p.imageWindowDeath = deathPicture;
			p.CursorCanFire = canFire; p.CursorNoRocket = Kit.Mat("cursor: no rockets"); p.LevelEndScore = 25;
		});
		var shaker = Kit.Obj("ShakeEffect").Add<ShakeEffectController>(s => s.cameraTransform = shake.transform);
		var runner = Kit.Obj("PathRunner").Add<ObjectInPath>();
		// The follower trails the path runner, which every path in paths drives.
		fol.objectThatIFolow = runner;
		fol.drill = dGo.transform;
		var paths = GamePrefabs.Paths(runner);
		var fGo = Kit.Obj("MainFlow");
		var music = Kit.Audio(fGo, "music: deep caves", 120);
		// The main music loops and plays as soon as the scene wakes.
		music.loop = music.playOnAwake = true;
		fGo.Add<MainFlowController>(f =>
		{
			f.playerController = pc; f.drillController = dc; f.uiController = ui; f.NoteController = notes; f.ShakeController = shaker;
			f.randomSounds = voices; f.AllMainPathControllers = paths; f.mainMusic = music; f.testText = label; f.fade = fade;
		});
	}

	static SimpleMarker GazeMarker(GameObject go, float time)
	{
		// A trigger box of 4×2×1 gives the gaze something to hit, and the marker fills over time
		// seconds.
		go.Add<BoxCollider>(c => { c.isTrigger = true; c.size = new Vector3(4, 2, 1); });
		var fill = Kit.Obj("Fill", go.transform);
		fill.Add<MeshFilter>(m => m.sharedMesh = new Mesh { name = "fill" });
		fill.Add<MeshRenderer>(r => r.sharedMaterial = Kit.Mat("fill"));
		fill.Add<ScrollImageSimple>();
		return go.Add<SimpleMarker>(m => m.time = time);
	}

	static EndWindowParametrs Window(string name, string title, bool depth, out LevelOpen open)
	{
		var go = Kit.Obj(name);
		Kit.Text(go.transform, "Title", title);
		var w = go.Add<EndWindowParametrs>(e =>
		{
			e.Nuts = Kit.Text(go.transform, "Nuts"); e.Total = Kit.Text(go.transform, "Total");
			// Only the end window gets a level score, and only the free-mode window (depth true)
			// gets depth texts.
			if (name == "EndWindow") e.LevelFinish = Kit.Text(go.transform, "LevelScore");
			if (depth) { e.Depth = Kit.Text(go.transform, "Depth"); e.BestDepth = Kit.Text(go.transform, "BestDepth"); }
		});
		// The button is "Next" on the end window and "Retry" on the others. It sits 6 below the
		// window and fills after 1 s of gaze.
		var b = Kit.Obj(name == "EndWindow" ? "Next" : "Retry", go.transform, new Vector3(0, -6, 0));
		var m = GazeMarker(b, 1);
		open = b.Add<LevelOpen>(l => l.sMarker = m);
		return w;
	}

	static SphereHud Dial(Transform parent, string name)
	{
		return Kit.Child<SphereHud>(parent, name, d =>
		{
			// The needle swings between 90 and -90, and the dial starts at the full value 1.
			d.newValue = 1; d.goodHealthAngle = 90; d.badHealthAngle = -90;
			d.healthImage = Kit.Image(d.transform, "Needle", "needle");
			d.audio = Kit.Audio(d.gameObject, name + " lamp beep", 0.2f);
			d.lamp = Kit.Image(d.transform, "Lamp", "lamp off");
			// The lamp's starting sprite is kept as OffLamp; Watch compares the lamp with OnLamp
			// to see it blink.
			d.OffLamp = d.lamp.sprite; d.OnLamp = Kit.Sprite("lamp on");
		});
	}

	static Transform FlyPanel(Transform parent, NC.flyNotificationTypes t)
	{
		var go = Kit.Obj("Fly " + t, parent);
		// Damage and WaterDamage get hit pictures named "<type> crack" and "<type> bang". The
		// other types get a "+" text made from the name minus its first three characters, so every
		// such name needs at least three.
		if (t == NC.flyNotificationTypes.Damage || t == NC.flyNotificationTypes.WaterDamage)
			go.Add<UpFlyHit>(u =>
			{
				u.sprites = new[] { " crack", " bang" }.Select(s => Kit.Sprite(t + s)).ToList();
				u.rainDropBossHit = Kit.Sprite("splash");
				u.notificationimage = Kit.Image(go.transform, "Picture");
			});
		else
		{
			go.Add<UpFly>();
			Kit.Text(go.transform, "Text", "+" + t.ToString().Substring(3));
		}
		return go.transform;
	}

	// ---------------- the run ----------------
	public static bool Play(string[] args)
	{
		// "crash" may stand anywhere. The first other argument picks the level: "1" to "8" give
		// index 0 to 7, "free" gives 8, nothing gives "1", and anything else returns false.
		bool crashMode = args.Contains("crash");
		string a = args.FirstOrDefault(x => x != "crash") ?? "1";
		int n;
		int index = a == "free" ? 8 : int.TryParse(a, out n) && n >= 1 && n <= 8 ? n - 1 : -1;
		if (index < 0) { Console.Error.WriteLine("game: give a level 1..8 or free, optionally crash"); return false; }
		Start(index);
		// A short first step lets the HUD settle before its angle is printed.
		Step(0.4f, crashMode);
		var hud = GameObject.Find("HUD").transform;
		Kit.Say(string.Format("  HUD panel tilted {0:0}° below the head's view", Vector3.Angle(hud.forward, gaze.head.transform.forward)));
		// The loop stops on death, win, or after 240 s of game time, and prints a status line
		// every 5 s.
		float end = Time.time + 240;
		for (int i = 0; !dead && !won && Time.time < end; i++)
		{
			Step(5, crashMode);
			// Only the first pass prints the projection's off-centre terms m02 and m12 (nonzero
			// means an asymmetric frustum) and whether the fake fog lies within 1° of the head.
			if (i == 0)
			{
				var m = gaze.camera.projectionMatrix;
				var fog = UnityEngine.Object.FindObjectOfType<FakeFog>().transform;
				Kit.Say(string.Format("  camera: projection off-centre (m02 {0:0.00}, m12 {1:0.00}); fake fog turned with the head: {2}", m[0, 2], m[1, 2],
					Quaternion.Angle(fog.rotation, gaze.head.transform.rotation) < 1 ? "yes" : "no"));
			}
			Kit.Say(Report());
		}
		// Three more seconds let the end or death window open before Final reads it.
		Step(3, crashMode);
		Final();
		return true;
	}

	/// <summary>Sets the level (0..7, 8 = free mode), loads "game" and hooks the printed events.</summary>
	public static void Start(int levelIndex)
	{
		// The level number is set before the scene loads.
		MainFlowController.LevelNumber = levelIndex;
		Host.LoadScene("game");
		flow = MainFlowController.currentFlowController;
		player = flow.playerController;
		drill = flow.drillController;
		// Static state outlives a scene, so Start resets it for each run.
		landed = won = dead = false;
		focusKind = "start marker";
		frames = 0;
		gazeDir = player.CapsuleColliderObj.forward;
		seen.Clear(); fly.Clear();
		// Handlers go onto the new flow each time, and the flags they set are read by Play and
		// Report.
		flow.landDrill += t => { landed = true; Kit.Say("  event: landing run to " + t.name); };
		flow.win += () => won = true;
		flow.death += () => dead = true;
		flow.stopInTunnel += () => Kit.Say("  event: path stops in the tunnel");
		flow.startInTunnel += () => Kit.Say("  event: path goes on");
		flow.startBoss += () => Kit.Say("  event: boss fight starts");
		flow.startCycleTunnel += () => Kit.Say("  event: cycle set entered");
		flow.offTunnelCycle += () => Kit.Say("  event: cycle left");
		flow.flyNotification += (p, t) => fly.Add(t.ToString());
		flow.startPlayMarker += () => Kit.Say("  event: start marker filled, countdown");
		flow.startPlayLevel += () => Kit.Say("  event: flight starts, controls in 2 s");
		var path = flow.mainPathController;
		Kit.Say(flow.testText.text + ": " + string.Join(" > ", path.AllTunnelSets.Select(s => s.name + " (" + s.type + " " + s.setting + " x" + s.count + ")"))
			+ " = " + path.AllPathDistance.ToString("0") + " m; next scene " + path.NextScene);
	}

	/// <summary>Runs frames for some seconds of game time while the head steers.</summary>
	public static void Step(float seconds, bool crashMode)
	{
		crash = crashMode;
		// The frame count rounds seconds / FrameTime, so 5 s at 0.02 gives 250 frames; the loop
		// also stops when the flow object is gone.
		for (int i = 0, n = Mathf.RoundToInt(seconds / Host.FrameTime); i < n && flow; i++)
		{
			Steer();
			Host.Frame();
			Watch();
		}
	}

	static void Steer()
	{
		Transform cam = player.CameraParent;
		if (gaze.eyes.activeSelf)
		{
			// Before the flight (and after it) the eyes are on: look at the start marker while it can be used.
			if (startMarker && startMarker.GetComponent<Collider>()) gaze.Look(startMarker.transform);
			else gaze.LookAlong(cam.forward);
			return;
		}
		// Post-increment calls Choose on frames 0, 6, 12 and so on, and the head follows the last
		// choice in between.
		if (frames++ % 6 == 0) Choose();
		// An inactive focus, such as a picked-up bonus, falls back to Ahead().
		Vector3 want = ((focus && focus.gameObject.activeInHierarchy ? focus.position : Ahead()) + dodge - cam.position).normalized;
		// While the drill is kinematic, the head points straight at the wanted spot.
		if (drill.GetComponent<Rigidbody>().isKinematic) gazeDir = want;
		else
		{
			// The player moves the head until the reticle sits on what it wants.
			Vector3 reticle = (player.ShotAim.position - cam.position).normalized;
			// Each frame moves the gaze by 30% of the gap between the reticle's direction and the
			// wanted one, which closes the gap over several frames.
			gazeDir = (gazeDir + (want - reticle) * 0.3f).normalized;
		}
		// The gaze stays within 80° of the camera parent's forward; RotateTowards with 0 magnitude
		// change keeps the vector unit length.
		if (Vector3.Angle(gazeDir, cam.forward) > 80) gazeDir = Vector3.RotateTowards(cam.forward, gazeDir, 80 * Mathf.Deg2Rad, 0);
		gaze.LookAlong(gazeDir);
	}

	static Vector3 Ahead()
	{
		var runner = flow.mainPathController.mainObject;
		// 25 ahead of the runner, or 60 ahead of the camera once the runner is inactive.
		if (runner.gameObject.activeInHierarchy) return runner.transform.position + runner.transform.forward * 25;
		return player.CameraParent.position + player.CameraParent.forward * 60;
	}

	static void Choose()
	{
		Vector3 cam = player.CameraParent.position, fwd = player.CapsuleColliderObj.forward;
		// Counts as ahead when nearer than range, farther than 4, and within angle of the play
		// area's forward.
		Func<Transform, float, float, bool> ahead = (t, range, angle) =>
		{
			Vector3 v = t.position - cam;
			return v.magnitude < range && v.magnitude > 4 && Vector3.Angle(v, fwd) < angle;
		};
		Func<IEnumerable<Transform>, Transform> nearest = ts => ts.OrderBy(t => (t.position - cam).sqrMagnitude).FirstOrDefault();
		var tagged = GameObject.FindGameObjectsWithTag("obstacle");
		// Solid means a non-trigger collider, or a bomb whose visual is still active; trigger
		// bonuses are left out.
		var solid = tagged.Where(g => g.GetComponent<Collider>() && !g.GetComponent<Collider>().isTrigger
			|| g.GetComponent<SimpleBomb>() && g.GetComponent<SimpleBomb>().visual.gameObject.activeSelf).Select(g => g.transform).ToList();
		focus = null;
		dodge = Vector3.zero;
		// A target is chosen only with rockets left. It must be unarmed, within 140 and 75°, and
		// farther than 40 unless the runner has slowed below 5.
		if (player.Rocket > 0)
			focus = nearest(UnityEngine.Object.FindObjectsOfType<AimObject>().Where(a => a.myState == AimObject.aimStates.notActive && ahead(a.transform, 140, 75) && ((a.transform.position - cam).magnitude > 40 || flow.mainPathController.mainObject.speed < 5)).Select(a => a.transform));
		focusKind = focus ? "target" : "ahead";
		// In crash mode the head goes for the nearest solid obstacle within 120 and 50°.
		if (!focus && crash && (focus = nearest(solid.Where(t => ahead(t, 120, 50)))))
			focusKind = "obstacle";
		// Without another focus, the nearest bonus within 90 and 45° becomes the pickup.
		if (!focus && (focus = nearest(tagged.Where(g => g.GetComponent<Bonus>()).Select(g => g.transform).Where(t => ahead(t, 90, 45)))))
			focusKind = "pickup";
		// Crash mode returns before dodging, so it flies straight into the chosen obstacle.
		if (crash) return;
		// Steer around the nearest obstacle that lies on the way (the drill flies along the aim line).
		Vector3 aim = (focus ? focus.position : Ahead()) - cam, dir = aim.normalized;
		foreach (var o in solid.Where(t => t != focus && ahead(t, 60, 60)).OrderBy(t => (t.position - cam).sqrMagnitude))
		{
			// q is the point on the aim line level with the obstacle, and side runs from q to the
			// obstacle's closest point.
			Vector3 q = cam + dir * Vector3.Dot(o.position - cam, dir);
			var col = o.GetComponent<Collider>();
			Vector3 side = (col ? col.ClosestPoint(q) : o.position) - q;
			// A collider needs 6 of clearance; a bomb needs its detect radius plus 2.
			float clear = col ? 6 : o.GetComponent<SimpleBomb>().bombDetectRadius + 2;
			if (side.magnitude > clear) continue;
			// An aim line running through the obstacle gives no side to steer by, so the centre
			// offset (for a bomb, nothing) plus a small up vector chooses one.
			if (side.magnitude < 0.1f) side = (col ? o.position - q : Vector3.zero) + player.CameraParent.up * 0.1f;
			// The shift is applied at the aim point, so it is scaled by |aim| / |q - cam| to push
			// the line aside by the needed amount at the obstacle. With clear 6, side 2, aim 50
			// and q 25 away, the push is (6 + 4 - 2) × 2 = 16, capped at 30. Only the nearest
			// obstacle in the way counts.
			dodge = -side.normalized * Mathf.Min(30, (clear + 4 - side.magnitude) * aim.magnitude / (q - cam).magnitude);
			break;
		}
	}

	static void Watch()
	{
		if (!flow) return;
		var n = flow.NoteController;
		if (n.NotificationPanel.gameObject.activeInHierarchy) Seen("\"" + n.textBox.text + "\"");
		// Centre text counts only while it is visible (alpha above 0.05).
		if (n.TextCenter.text != "" && n.TextCenter.color.a > 0.05f) Seen("center \"" + n.TextCenter.text + "\"");
		if (n.CenterImage.gameObject.activeInHierarchy && n.CenterImage.sprite) Seen("image " + n.CenterImage.sprite.name);
		if (n.CriticalDamage.image.gameObject.activeInHierarchy) Seen("blinking critical damage");
		if (n.ParkingArea.image.gameObject.activeInHierarchy) Seen("blinking parking area");
		var fuel = flow.uiController.fuelHud;
		lamp |= fuel.lamp.sprite == fuel.OnLamp;
		// Shake shows as the head's parent moving off its rest position.
		shook |= gaze.head.transform.parent.localPosition != Vector3.zero;
	}
	static void Seen(string s) { if (!seen.Contains(s)) seen.Add(s); }

	/// <summary>The status line: what the player sees now, and the notices shown since the last line.</summary>
	public static string Report()
	{
		var ui = flow.uiController;
		var path = flow.mainPathController;
		var runner = path.mainObject;
		var tunnels = path.allExistedTunels;
		// The index is clamped to the last placed tunnel, so the runner's tunnel id can run past
		// the list without an out-of-range error.
		var set = tunnels[Mathf.Min(runner.currentTunelId, tunnels.Count - 1)].mySet;
		var sb = new StringBuilder();
		sb.AppendFormat("[{0,4:0}s] {1} | {2} ({3} {4}) speed {5:0} fog {6:0}", Time.time, flow.testText.text, set.name, set.type, set.setting, runner.speed, RenderSettings.fogEndDistance);
		if (ui.pathHud.gameObject.activeInHierarchy) sb.AppendFormat(" | path {0:0}%", ui.pathHud.newValue * 100);
		else sb.AppendFormat(" | depth {0} best {1}", ui.freeHud.textDistance.text, ui.freeHud.maxScore.text);
		string cursor = player.ShotAim.GetComponent<MeshRenderer>().sharedMaterial.name;
		sb.AppendFormat(" | health {0:0}% fuel {1:0}%{2} | nuts {3} rockets {4}{5}", ui.healthHud.newValue * 100, ui.fuelHud.newValue * 100,
			lamp ? " (lamp blinking)" : "", ui.nutText.text, ui.rocketText.text, cursor.Contains("no rockets") ? " (" + cursor + ")" : "");
		if (player.particlesBlack.gameObject.activeSelf) sb.Append(" | black smoke, " + drill.engine.clip.name);
		if (shook) sb.Append(" | camera shook");
		// The tunnel list can hold the same pooled object more than once: "placed" counts entries,
		// "pool objects" counts distinct ones, and "live" counts the active distinct ones.
		sb.AppendFormat(" | tunnels placed {0}, live {1}, pool objects {2}", tunnels.Count, tunnels.Distinct().Count(t => t.gameObject.activeSelf), tunnels.Distinct().Count());
		sb.Append(RenderSettings.skybox ? " | sky" : " | sky hidden");
		sb.Append(" | music " + (flow.mainMusic.isPlaying ? flow.mainMusic.clip.name : "off"));
		if (seen.Count > 0) sb.Append(" | notices: " + string.Join(", ", seen));
		// Repeats are grouped, so three Damage notices print as "Damage x3".
		if (fly.Count > 0) sb.Append(" | fly: " + string.Join(", ", fly.GroupBy(f => f).Select(g => g.Key + (g.Count() > 1 ? " x" + g.Count() : ""))));
		foreach (var b in UnityEngine.Object.FindObjectsOfType<Boss>())
			sb.AppendFormat(" | {0} {1:0}m, aims [{2}] anim {3}", b.GetType().Name, Vector3.Distance(b.transform.position, player.CameraParent.position),
				string.Join(" ", b.GetComponentsInChildren<AimObject>(true).Select(x => x.Lives + "/" + x.myState)),
				string.Join(",", b.GetComponentsInChildren<Animator>(true).Select(x => x.lastTrigger).Where(x => x != null).Distinct()));
		// After landing or death the line ends with the outcome; before that it ends with what the
		// head is doing.
		if (landed || dead) sb.Append(won ? " | landed" : dead ? " | dead" : " | landing");
		else sb.Append(" | looking at " + focusKind);
		// Clearing here makes each line report only what happened since the previous one.
		seen.Clear(); fly.Clear(); lamp = shook = false;
		return sb.ToString();
	}

	/// <summary>The window the run ended with, its texts and where its button leads, and the save record.</summary>
	public static void Final()
	{
		Kit.Say(Report());
		foreach (var w in new[] { endWindow, deathWindow, freeDeathWindow })
		{
			var open = w.GetComponentInChildren<LevelOpen>(true);
			// Windows whose EndWindowParametrs has no player are skipped.
			if (!w.GetComponent<EndWindowParametrs>().player) continue;
			Kit.Say(w.name + ": " + Kit.Active(w.gameObject) + (w.gameObject.activeSelf ? "" : " (closed by the trial check)") + "; "
				+ string.Join(", ", w.GetComponentsInChildren<Text>(true).Where(t => t.text != "").Select(t => t.name + " \"" + t.text + "\""))
				+ "; " + open.name + " loads \"" + open.levelname + "\" as level index " + open.LevelId);
		}
		// The regex removes the whitespace between a '>' and the next '<', so the saved string
		// prints on one line.
		Kit.Say("save dataTest: " + Regex.Replace(PlayerPrefs.GetString("dataTest"), @">\s+<", "><"));
		Kit.Say(string.Format("DataSave in memory: money {0}, finished level {1}, best free distance {2}", DataSave.data.money, DataSave.data.maxCompletedLevel, DataSave.data.maxDistanceFreeMode));
	}
}
