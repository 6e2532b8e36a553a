/*
 * Turns the level scene's content from data into objects. The Kinds table sizes each tunnel kind
 * and the Fog colours tint each setting. Set and Obs parse the Levels strings into
 * MainPathController.TunnelSet and ObstacleToCreate lists, and Paths hangs one MainPathController
 * per level under a "Paths" root. Register hands every tunnel, joint, obstacle, bonus, boss, icon
 * and weapon to Kit.Prefab under its Resources path, and fills HitSparks last. GameScene.Build
 * calls Register only when Resources.Load of PathICO/bossICO returns null, and calls Paths after
 * that.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using O = MainPathController.ObstacleToCreate;
using T = MainPathController.Tunnels;

/// <summary>
/// The level scene's prefab files (Resources: Tunnels/, TunnelHelps/, Obstacles/, PathICO/, Weapons/)
/// and its nine paths as the path inspector would hold them. Placeholder art only.
/// </summary>
public static class GamePrefabs
{
	/// <summary>Tunnel kinds by MainPathController.Tunnels: length, radius, drill-area radius and length, camera-area radius.</summary>
	static readonly float[,] Kinds = {
		{ 60, 14, 10, 30, 10 }, { 100, 30, 20, 40, 20 }, { 120, 75, 25, 50, 30 }, { 200, 30, 20, 40, 20 },
		{ 100, 30, 20, 40, 20 }, { 100, 40, 20, 40, 20 }, { 100, 40, 20, 40, 20 }, { 150, 90, 30, 60, 40 } };
	/// <summary>
	/// Set picks a colour by the integer value of MainPathController.TunnelSettings, so a setting
	/// whose value is 3 or more would be out of range here; free mode copies the whole array as its
	/// colour list.
	/// </summary>
	static readonly Color[] Fog = { new Color(0.2f, 0.3f, 0.25f), new Color(0.35f, 0.33f, 0.3f), new Color(0.5f, 0.15f, 0.05f) };
	/// <summary>
	/// Stays null until Register has run; GameScene.Build passes it to
	/// DrillController.ParticleExample.
	/// </summary>
	public static GameObject HitSparks;

	/// <summary>
	/// The paths: "name|tunnel_setting|count|speed|flags|obstacles". Flags: name, label=..., note=(notificationType),
	/// stop, cycle, boss, straight (NoAngles). Obstacles: "Obstacle PositionalType min max [exit]" joined by ';'.
	/// </summary>
	static readonly string[][] Levels = {
		new[] { "Surface|startTunnel_stone|1|30|label=Level 1: Stone Caves|",
			"Upper Caves|mediumTunnel_stone|2|40|name|Stone_GrayStatic_10m Random 1 1;BonusFuel Random 1 1;BonusGaika Random 1 2;Sign1 Sign 0 1;StolbStone TubeRotation 0 1",
			"Fork|mediumTunnel_stone|1|40|name|BonusFuel Random 1 1;Stone_GrayStatic_10m Random 1 1",
			"Narrow Pass|shortTunnel_stone|2|35|name|CrystalStatic_10m Wall_Up 1 1;BonusRepair Random 1 1;StoneAimObject Wall_UpCenter 1 1",
			"Rockfall|longTunnel_stone|2|45|note=Danger|Stone_GrayDynamic_10m Random 1 1;Bomb Random 1 1;BonusFuel Random 1 1;BonusRocket Random 1 1;Wheel CenterEndObjectUpisForward 0 1;StolbPipes TubeRotationAtStart 0 1;StoneAimObject Wall_UpCenter 1 1",
			"Brain Lair|mediumTunnel_stone|2|30|label=The Belly Brain!,stop,boss|BellyBrain CenterEndObjectUpisForward 1 1",
			"Way Out|mediumTunnel_stone|2|40|name|BonusGaika Random 2 3;BonusFuel Random 1 1",
			"Landing Site|endTunnel_stone|1|30|label=Landing site|" },
		new[] { "Pipeline|startTunnel_pipes|1|30|label=Level 2: Old Pipes|",
			"Pipe Maze|mediumTunnel_pipes|3|42|name|StolbPipes TubeRotation 1 1;Water Random 1 1;BonusFuel Random 1 1;BonusGaika Random 1 2;Sign2 Sign 0 1",
			"Flooded Duct|longTunnel_pipes|2|45|note=Attention|Water Random 1 1;BombStatic Wall_Up 1 1;StoneAimObject Wall_UpCenter 1 1;BonusRepair Random 1 1;BonusFuel Random 1 1",
			"Drain|shortTunnel_pipes|2|35|name|CrystalStaticLR_10m Wall_UpCenter 1 1;BonusRocket Random 1 1",
			"Worm Nest|mediumTunnel_pipes|2|30|label=Worms!,stop,boss|Worm CenterEndObjectUpisForward 1 1",
			"Outflow|mediumTunnel_pipes|2|40|name|BonusGaika Random 2 3;BonusFuel Random 1 1",
			"Landing Site|endTunnel2_pipes|1|30|label=Landing site|" },
		new[] { "Crater|startTunnel_lava|1|30|label=Level 3: Lava Depths|",
			"Hot Rocks|mediumTunnel_lava|3|45|name|Stone_Lava1Dynamic_10m Random 1 1;Stone_GrayStatic_20m Wall_UpCenter 1 1;BonusFuel Random 1 1;BonusGaika Random 1 2",
			"Magma Pipe|shortTunnel_lava|2|38|note=Fire|Bomb Random 1 1;BonusRepair Random 1 1;StoneAimObject Wall_UpCenter 1 1",
			"Golem Hall|bigTunnel_lava|2|30|label=The Golem!,stop,boss|GolemBoss CenterEndObjectUpisForward 1 1",
			"Cooling|mediumTunnel_lava|2|40|name|BonusGaika Random 2 3;BonusFuel Random 1 1",
			"Landing Site|endTunnel_lava|1|30|label=Landing site|" },
		new[] { "Gorge|startTunnel_stone|1|30|label=Level 4: Rain Drop|",
			"Wet Caves|mediumTunnel_stone|3|45|name|Water Random 1 1;BonusFuel Random 1 1;BonusGaika Random 1 2;BonusRepair Random 0 1",
			"Chase|mediumTunnel_stone|1|45|label=Catch the Rain Drop!,cycle,boss,straight|RainDropBoss CenterEndObjectUpisForward 1 1",
			"Still Water|mediumTunnel_stone|2|40|name|BonusGaika Random 2 3;BonusFuel Random 2 2",
			"Landing Site|endTunnel_stone|1|30|label=Landing site|" },
		new[] { "Junction|startTunnel_pipes|1|30|label=Level 5: The Loop|",
			"Sewer|mediumTunnel_pipes|2|45|name|Stone_GrayStatic_10m Random 1 1;BonusFuel Random 1 1;BonusGaika Random 1 1",
			"Endless Ring|mediumTunnel_pipes|1|45|label=Find the way out!,cycle|Stone_GrayDynamic_10m Random 0 1;BonusFuel Random 1 1;BonusGaika Random 1 1 exit",
			"Squeeze|shortTunnel_pipes|2|35|name|CrystalStatic_10m Wall_Up 1 1;BonusRocket Random 1 1;StoneAimObject Wall_UpCenter 1 1",
			"Landing Site|endTunnel2_pipes|1|30|label=Landing site|" },
		new[] { "Vent|startTunnel_lava|1|30|label=Level 6: Fire Vents|",
			"Lava Run|longTunnel_lava|2|50|note=Fire|Stone_Lava2Dynamic_20m Random 0 1;BombStatic Wall_Up 1 1;BonusFuel Random 1 1;BonusGaika Random 1 2",
			"Needle|shortTunnel_lava|2|40|name|CrystalStatic_10m Wall_Up 1 1;BonusRepair Random 1 1",
			"Landing Site|endTunnel_lava|1|30|label=Landing site|" },
		new[] { "Sinkhole|startTunnel_stone|1|30|label=Level 7: The Abyss|",
			"Abyss|superBigTunnel_stone|2|55|name|Stone_GrayStatic_20m Random 1 2;SignDino Sign 1 1;BonusFuel Random 1 1;BonusGaika Random 1 2",
			"Bottleneck|shortTunnel_stone|2|40|note=Jolting|Stone_GrayStatic_10m Random 1 1;BonusRepair Random 1 1",
			"Landing Site|endTunnel2_stone|1|30|label=Landing site|" },
		new[] { "Works|startTunnel_pipes|1|30|label=Level 8: Deep Works|",
			"Machinery|mediumTunnel_pipes|3|50|name|Wheel CenterEndObjectUpisForward 1 1;StolbPipesX2 TubeRotation 0 1;Sign3 Sign 1 1;BonusFuel Random 1 1;BonusGaika Random 1 2",
			"Core|bigTunnel_pipes|2|45|note=NearlyDestroy|Bomb Random 1 2;StoneAimObject Wall_UpCenter 1 1;BonusRepair Random 1 1",
			"Landing Site|endTunnel_pipes|1|30|label=Landing site|" },
		new[] { "Surface|startTunnel_stone|1|30|label=Free Mode|",
			"Warm-up|mediumTunnel_stone|1|40|name|FreeMode Random 1 1;BonusFuel Random 1 1",
			"Free Run|mediumTunnel_stone|1|40|name,cycle|Stone_GrayStatic_10m Random 1 1;BonusFuel Random 1 1;BonusGaika Random 0 1" } };

	/// <summary>
	/// Parses an enum value by its exact, case-sensitive name; Enum.Parse throws on an unknown
	/// name, so a misspelt token in Levels or a cost string stops the whole build.
	/// </summary>
	static E P<E>(string s) { return (E)Enum.Parse(typeof(E), s); }
	static Vector3 V(float x, float y, float z) { return new Vector3(x, y, z); }

	/// <summary>The nine paths (8 levels, free mode at index 8), all driving one path runner.</summary>
	public static List<MainPathController> Paths(ObjectInPath runner)
	{
		var root = Kit.Obj("Paths");
		// The Select index numbers the children: i 0..7 become "Level1".."Level8" and i 8 becomes
		// "FreeMode".
		return Levels.Select((sets, i) => Kit.Child<MainPathController>(root.transform, i < 8 ? "Level" + (i + 1) : "FreeMode", p =>
		{
			// Every path drives the same runner, so only one path can be running at a time.
			p.mainObject = runner;
			p.skyMaterial = Kit.Mat("Sky");
			// i 0 gives "Cutscene_02" and i 6 gives "Cutscene_08"; level 8 (i 7) and free mode (i
			// 8) go back to "map".
			p.NextScene = i < 7 ? "Cutscene_0" + (i + 2) : "map";
			p.HomeScene = "map";
			// Each string becomes one TunnelSet, and the sets keep the string order.
			p.AllTunnelSets = sets.Select(Set).ToList();
		})).ToList();
	}

	/// <summary>
	/// Every line needs six '|' fields, even when the last one is empty.
	/// "Fork|mediumTunnel_stone|1|40|name|BonusFuel Random 1 1;…" gives name Fork, type
	/// mediumTunnel, setting stone, count 1, speed 40, a name note and the parsed obstacles.
	/// </summary>
	static MainPathController.TunnelSet Set(string line)
	{
		var f = line.Split('|');
		// The kind name holds no underscore, so "endTunnel2_pipes" splits cleanly into endTunnel2
		// and pipes.
		var ts = f[1].Split('_');
		var s = new MainPathController.TunnelSet { name = f[0], type = P<T>(ts[0]), setting = P<MainPathController.TunnelSettings>(ts[1]),
			count = int.Parse(f[2]), speed = float.Parse(f[3], CultureInfo.InvariantCulture) };
		s.FogColor = Fog[(int)s.setting];
		// The fog end is 150 plus twice the tunnel radius; a kind with radius 30 gives 210 and one
		// with radius 90 gives 330.
		s.fogEnd = 150 + Kinds[(int)s.type, 1] * 2;
		// An empty flags field yields one empty string, which matches no case. Unknown flags are
		// ignored, and a later note flag replaces an earlier NoteType.
		foreach (var flag in f[4].Split(','))
		{
			// Only label and note read kv[1], so their value must contain no ',' (that would split
			// the flags) and no '=' (that would cut it short).
			var kv = flag.Split('=');
			switch (kv[0])
			{
				case "name": s.NoteType = MainPathController.TunnelSet.noteType.name; break;
				case "label": s.NoteType = MainPathController.TunnelSet.noteType.label; s.label = kv[1]; break;
				case "note": s.NoteType = MainPathController.TunnelSet.noteType.notification; s.notificationType = P<NotificationController.notificationType>(kv[1]); break;
				case "stop": s.stopInThisTunnel = true; break;
				case "cycle": s.cycleTunnel = true; break;
				case "boss": s.boss = true; break;
				case "straight": s.NoAngles = true; break;
			}
		}
		// RemoveEmptyEntries turns an empty obstacle field, as in the start and landing sets, into
		// an empty list.
		s.obstacles = f[5].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(Obs).ToList();
		return s;
	}

	/// <summary>
	/// The spec needs single spaces: "BonusGaika Random 1 1 exit" gives min 1, max 1 and
	/// exitFromCycle true. Any fifth token counts as the exit mark, and a doubled space adds an
	/// empty token that makes the parse fail.
	/// </summary>
	static O Obs(string spec)
	{
		var p = spec.Split(' ');
		return new O { obstacle = P<O.Obstacles>(p[0]), positionType = P<O.PositionalType>(p[1]),
			minObjectsInTunnel = int.Parse(p[2]), maxObjectsInTunnel = int.Parse(p[3]), exitFromCycle = p.Length > 4 };
	}

	// ---- small parts ----
	public static void Look(GameObject go, string name)
	{
		// The mesh is empty and only carries the name; the material is looked up under the same
		// name.
		go.Add<MeshFilter>(m => m.sharedMesh = new Mesh { name = name });
		go.Add<MeshRenderer>(r => r.sharedMaterial = Kit.Mat(name));
	}
	public static GameObject Particles(string name, Transform parent, bool loop)
	{
		var go = Kit.Obj(name, parent);
		// A looped system also plays on awake. A one-shot system waits for an explicit Play, which
		// suits explosions that must go off on a hit.
		go.Add<ParticleSystem>(p => { p.loop = loop; p.playOnAwake = loop; p.duration = 1; });
		return go;
	}
	public static RandomAudio Voices(GameObject go, params string[] clips)
	{
		// Every clip is 1.5 s long and all of them share the one audio source made here.
		return go.Add<RandomAudio>(r => { r.audio = Kit.Audio(go, null); r.clips = clips.Select(c => Kit.Clip(c, 1.5f)).ToList(); });
	}
	static AimObject Aim(GameObject go, int lives, bool simpleDestroy, bool noReArm)
	{
		// doNotActiveAfterHit takes noReArm. The locked visual is scaled to six times the frame,
		// and the explosion is a one-shot child system.
		var a = go.Add<AimObject>(x => { x.Lives = lives; x.startScale = Vector3.one; x.simpleDestroy = simpleDestroy; x.doNotActiveAfterHit = noReArm; });
		a.AimNotActiveObject = Kit.Visual("TargetFrame", go.transform).transform;
		a.AimActiveObject = Kit.Visual("TargetLocked", go.transform).transform;
		a.AimActiveObject.localScale = Vector3.one * 6;
		a.Explosion = Particles("Explosion", go.transform, false).transform;
		a.audio = Voices(go, "explosion");
		return a;
	}
	/// <summary>
	/// Each obstacle prefab is tagged "obstacle", which is how GameScene.Choose finds them. A zero
	/// box adds no BoxCollider, and look false skips the mesh for prefabs that build their own
	/// visuals.
	/// </summary>
	static GameObject Thing(string name, Vector3 box, Action<GameObject> fill = null, bool look = true)
	{
		return Kit.Prefab("Obstacles/" + name, go =>
		{
			go.tag = "obstacle";
			if (look) Look(go, name);
			if (box != Vector3.zero) go.Add<BoxCollider>(c => c.size = box);
			if (fill != null) fill(go);
		});
	}
	static void Bomb(string name, int radius, float damage)
	{
		// Bombs get no collider and no root mesh. GameScene.Choose treats a bomb as solid only
		// while its Shell visual is active, and keeps bombDetectRadius + 2 away from it.
		Thing(name, Vector3.zero, go => go.Add<SimpleBomb>(b =>
		{
			b.visual = Kit.Visual("Shell", go.transform).transform;
			b.bombDetectRadius = radius;
			b.damage = damage;
			b.explosion = Particles("Blast", go.transform, false).GetComponent<ParticleSystem>();
			b.burstSound = Kit.Audio(go, "bomb burst");
			if (name == "WaterBomb") go.Add<MoveObjectInTheWay>();
		}), false);
	}
	static FuelAndRockeSpawner Spawner(GameObject go, float ahead)
	{
		// The spawner starts disabled; bosses pass -5 and the rain drop passes 40 as the distance
		// forward.
		return go.Add<FuelAndRockeSpawner>(s => { s.enabled = false; s.distanceForwardToCreate = ahead; });
	}
	static void BossParts(Boss b, int health, string music)
	{
		b.maxHealth = health;
		// Every boss uses the same trigger and bool names, so all boss Animators must answer to
		// these names.
		b.HitTrigger = "Hit"; b.AttackTrigger = "Attack"; b.DeathTrigger = "Death"; b.RunTrigger = "Run"; b.IdleBoolAnimation = "Idle";
		b.BossMusic = Kit.Clip("music: " + music, 90);
		b.MainBossSound = Kit.Audio(b.gameObject, music + " roar");
		b.HitSound = Kit.Audio(b.gameObject, music + " hurt");
	}
	static Mesh Tube(string name, float r, float len, int n = 10)
	{
		// Builds an open tube along z, centred on the origin. Vertex 2i lies on the back ring and
		// vertex 2i+1 on the front ring. Each segment adds the triangles (j,k,j+1) and
		// (k,k+1,j+1), and the modulo joins the last segment to the first: with n 10, i 9 gives k
		// 0. The result has 2n vertices, 6n indices and no end caps.
		var v = new List<Vector3>();
		var t = new List<int>();
		for (int i = 0; i < n; i++)
		{
			float a = i * 2 * Mathf.PI / n;
			var p = new Vector3(Mathf.Cos(a) * r, Mathf.Sin(a) * r, 0);
			v.Add(p - Vector3.forward * len / 2);
			v.Add(p + Vector3.forward * len / 2);
			int j = 2 * i, k = 2 * ((i + 1) % n);
			t.AddRange(new[] { j, k, j + 1, k, k + 1, j + 1 });
		}
		return new Mesh { name = name, vertices = v.ToArray(), triangles = t.ToArray() };
	}

	/// <summary>Builds and registers every prefab the level scene's scripts load.</summary>
	public static void Register()
	{
		// The three sprites form one list that every tunnel's ObjectsInTheTunnel shares.
		var pictures = new[] { "miner painting", "warning sign", "old map" }.Select(Kit.Sprite).ToList();
		// A prefab "Tunnels/kind_setting" is made for every kind and setting pair, used by a level
		// or not. Kinds therefore needs a row for each Tunnels value.
		foreach (T t in Enum.GetValues(typeof(T)))
			foreach (MainPathController.TunnelSettings s in Enum.GetValues(typeof(MainPathController.TunnelSettings)))
			{
				int k = (int)t;
				float len = Kinds[k, 0], r = Kinds[k, 1];
				Kit.Prefab("Tunnels/" + t + "_" + s, go =>
				{
					var tn = go.Add<Tunnel>(x =>
					{
						x.TunnelLength = len; x.TunnelR = r; x.DrillAreaRadius = Kinds[k, 2]; x.DrillAreaLength = Kinds[k, 3]; x.CameraAreaRadius = Kinds[k, 4];
						// Square placement is used only for superBigTunnel; for radius 30 the half
						// length is 12 and the half height 7.5.
						x.ObjectCreateRadiusSquare = t == T.superBigTunnel; x.SquareCreateHalfLength = r * 0.4f; x.SquareCreateHalfHight = r * 0.25f;
					});
					var wall = Kit.Obj("Wall", go.transform);
					wall.tag = "wall";
					// One mesh serves both the renderer and the MeshCollider, so what the drill
					// hits matches what is drawn.
					var mesh = Tube(t + "_" + s, r, len);
					wall.Add<MeshFilter>(m => m.sharedMesh = mesh);
					wall.Add<MeshRenderer>(m => m.sharedMaterial = Kit.Mat("rock " + s));
					wall.Add<MeshCollider>(m => m.sharedMesh = mesh);
					// The picture holder sits 1 below the top of the wall.
					var pic = Kit.Obj("WallPicture", go.transform, V(0, r - 1, 0));
					go.Add<ObjectsInTheTunnel>(o => { o.sprites = pictures; o.picture = Kit.Image(pic.transform, "Picture"); o.pictureBack = Kit.Image(pic.transform, "PictureBack"); });
					if (t == T.startTunnel)
					{
						// Both points lie behind the tube's back end: with length 60 the player
						// point is at z -55 and the drill point at z -38.
						tn.playerPoint = Kit.Obj("PlayerPoint", go.transform, V(0, 0, -len / 2 - 25)).transform;
						tn.playerDrillPoint = Kit.Obj("DrillPoint", go.transform, V(0, 0, -len / 2 - 8)).transform;
					}
					if (t == T.endTunnel || t == T.endTunnel2)
						tn.playerPoint = Kit.Obj("LandingPoint", go.transform, V(0, -r + 3, len * 0.3f)).transform;
				});
				// The comparison is with the first Tunnels value, so one joint prefab is made per
				// setting.
				if (t == 0) Kit.Prefab("TunnelHelps/betweenTunnels_" + s, go => Look(go, "tunnel joint " + s));
			}

		foreach (var (n, size) in new[] { ("Stone_GrayStatic_10m", 5f), ("Stone_GrayStatic_20m", 8f), ("CrystalStatic_10m", 2.5f), ("CrystalStaticLR_10m", 2.5f),
			("StolbStone", 2.5f), ("StolbPipes", 2f), ("StolbPipesX2", 2f), ("Sign1", 3f), ("Sign2", 3f), ("Sign3", 3f), ("SignDino", 4f), ("Wheel", 6f) })
			Thing(n, n.StartsWith("Stolb") ? V(size, 10, size) : n == "Wheel" ? V(size, 1, size) : n.StartsWith("Crystal") ? V(size, 7, size) : Vector3.one * size);
		foreach (var n in new[] { "Stone_GrayDynamic_10m", "Stone_Lava1Dynamic_10m", "Stone_Lava2Dynamic_20m", "Acid" })
			Thing(n, Vector3.one * (n == "Acid" ? 0.6f : n.EndsWith("20m") ? 6 : 4), go =>
			{
				// With gravity off, the rocks drift only when something pushes them, and drag
				// slows them again.
				go.Add<Rigidbody>(b => { b.useGravity = false; b.mass = 50; b.drag = 0.3f; b.angularDrag = 0.5f; });
				if (n == "Acid") go.Add<OffObjectAfterTime>(o => o.time = 4);
			});
		// Layer 4 is Unity's built-in Water layer.
		Thing("Water", Vector3.one * 6, go => go.layer = 4);
		// Two lives, a simple destroy, and it arms again after a hit.
		Thing("StoneAimObject", Vector3.one * 4, go => Aim(go, 2, true, false));
		Bomb("Bomb", 6, 20);
		Bomb("BombStatic", 6, 20);
		Bomb("WaterBomb", 8, 3);
		foreach (var (n, type, count) in new[] { ("BonusRepair", Bonus.bonusType.health, 25f), ("BonusFuel", Bonus.bonusType.fuel, 15f),
			("BonusGaika", Bonus.bonusType.nut, 3f), ("BonusRocket", Bonus.bonusType.rocket, 2f) })
			Thing(n, Vector3.zero, go => { go.Add<SphereCollider>(c => { c.isTrigger = true; c.radius = 3; }); go.Add<Bonus>(b => { b.BonusType = type; b.Count = count; }); });

		Thing("BellyBrain", Vector3.zero, go =>
		{
			var sp = Spawner(go, -5);
			// Four points lie 18 apart from the centre on a horizontal ring, 90° apart. Each looks
			// straight down with its up axis at right angles to its radial direction.
			var points = Enumerable.Range(0, 4).Select(i =>
			{
				var d = Quaternion.Euler(0, 90 * i, 0) * Vector3.right;
				var p = Kit.Obj("AttackPoint" + i, go.transform, d * 18);
				p.transform.localRotation = Quaternion.LookRotation(Vector3.down, Vector3.Cross(Vector3.down, -d));
				p.Add<Animator>();
				return p;
			}).ToList();
			var brain = Kit.Obj("Brain", go.transform);
			Look(brain, "BellyBrain");
			brain.Add<BellyBrainBoss>(b =>
			{
				BossParts(b, 3, "belly brain");
				b.attackPoints = points;
				// runAnimators keeps the order of attackPoints, so index i in one list matches
				// index i in the other.
				b.runAnimators = points.Select(p => p.GetComponent<Animator>()).ToList();
				b.MonsterAnimator = brain.Add<Animator>();
				b.mouthPoint = Kit.Obj("Mouth", brain.transform, V(3, 0, 0)).transform;
				b.fuelAndRocketSpawner = sp;
				b.bossAim = Aim(Kit.Obj("WeakSpot", brain.transform, V(1, 0, 0)), 1, false, true);
				// Each setup scales from one base time: angry (0.8) waits 0.8 to go in, 0.4 to
				// attack, 1.2 to go out and 0.8 before moving.
				b.allSetups = new[] { (BellyBrainBoss.timeSetupTypes.simple, 1f), (BellyBrainBoss.timeSetupTypes.angry, 0.8f), (BellyBrainBoss.timeSetupTypes.superAttack, 0.6f) }
					.Select(x => new BellyBrainBoss.TimeSetups { type = x.Item1, waitTimeToIn = x.Item2, waitTimeToAttack = 0.5f * x.Item2, waitTimeToOutAfterAttack = 1.5f * x.Item2,
						waitTimeToGetNewPosition = x.Item2, easeTypeOut = GoEaseType.Linear, easeTypeHide = GoEaseType.Linear }).ToList();
			});
		}, false);

		Thing("Worm", Vector3.zero, go =>
		{
			var sp = Spawner(go, -5);
			var worms = Enumerable.Range(0, 3).Select(i =>
			{
				// Three worms sit 14 from the centre, 120° apart. Each Wormdata shares its
				// Animator with the worm's SingleWorm, and its weak spot arms again after a hit.
				var w = Kit.Obj("Worm" + i, go.transform, Quaternion.Euler(0, 120 * i, 0) * Vector3.right * 14);
				Look(w, "Worm");
				var anim = w.Add<Animator>();
				w.Add<SingleWorm>(s => { s.animator = anim; s.trigger = "Wiggle"; s.RandomTime = 1; });
				return new BossWorm.Wormdata { wormsAim = Aim(Kit.Obj("WeakSpot", w.transform, V(0, 2, 0)), 1, false, false), wormsAnimators = anim,
					collider = w.Add<BoxCollider>(c => c.size = V(2, 3, 2)), attackTime = 2.5f, startHealth = 1 };
			}).ToList();
			go.Add<BossWorm>(b => { BossParts(b, 3, "worms"); b.worms = worms; b.fuelAndRocketSpawner = sp; });
		}, false);

		Thing("GolemBoss", Vector3.zero, go =>
		{
			var sp = Spawner(go, -5);
			Look(Kit.Obj("Body", go.transform, V(0, 25, 0)), "Golem");
			// The three weak spots sit at the top and on the two shoulders; none arms again after
			// a hit.
			var aims = new[] { V(0, 45, 0), V(-14, 35, -4), V(14, 35, -4) }.Select((p, i) => Aim(Kit.Obj("WeakSpot" + i, go.transform, p), 1, false, true)).ToList();
			go.Add<GolemBoss>(b =>
			{
				BossParts(b, 4, "golem");
				b.aimListObject = aims; b.aimShowCD = 1.5f; b.attackCD = 4;
				b.GolemAnimator = go.Add<Animator>();
				b.GolemCenterPoint = Kit.Obj("Center", go.transform, V(0, 30, 0)).transform;
				// Each attack direction gets a list with a single number, 1 to 5.
				b.middleAttack = new List<int> { 1 }; b.leftAttack = new List<int> { 2 }; b.rightAttack = new List<int> { 3 }; b.upAttack = new List<int> { 4 }; b.downAttack = new List<int> { 5 };
				b.fuelAndRocketSpawner = sp;
				b.attackSound = Voices(Kit.Obj("Fists", go.transform), "golem smash", "golem swipe");
				b.deathSound = Kit.Audio(go, "golem crumbles");
				b.golemOnSound = Kit.Audio(go, "golem wakes");
			});
		}, false);

		Thing("RainDropBoss", Vector3.zero, go =>
		{
			// The only boss whose spawner distance is positive.
			var sp = Spawner(go, 40);
			var body = Kit.Obj("Body", go.transform);
			Look(body, "RainDrop");
			var tank = Kit.Obj("Tank", body.transform, V(0, 3, 0));
			Look(tank, "WaterTank");
			var stream = Kit.Obj("WaterStream", tank.transform);
			go.Add<RainDropBoss>(b =>
			{
				BossParts(b, 2, "rain drop");
				b.body = body.transform; b.tank = tank.transform; b.WaterStream = stream.transform;
				b.aim = Kit.Obj("Muzzle", tank.transform, V(0, 3, 0)).transform;
				b.WaterStreamParticles = stream.Add<ParticleSystem>(p => p.playOnAwake = false);
				// The rain drop's weak spot has four lives, the most of any boss part.
				b.aimObject = Aim(Kit.Obj("WeakSpot", body.transform, V(0, 2, 0)), 4, false, true);
				// The Animator starts disabled.
				b.animator = go.Add<Animator>(a => a.enabled = false);
				b.aimObjectForBarrel = Kit.Obj("BarrelAim", go.transform, V(0, 0, -30)).transform;
				b.FireWater = Kit.Audio(go, "water shot");
				b.Stream = Kit.Audio(go, "water stream", 3);
				b.fuelAndRocketSpawner = sp;
			});
		}, false);

		var costs = new[] { "Stone_GrayStatic_10m Random 1 1=1", "CrystalStatic_10m Wall_Up 1 1=1", "Sign1 Sign 1 1=1", "Bomb Random 1 1=2",
			"Stone_GrayDynamic_10m Random 1 1=2", "StolbStone TubeRotation 1 1=3" }
			.Select(c => new FreeMode.ObstacleDifficult { obstacle = Obs(c.Split('=')[0]), difficult = int.Parse(c.Split('=')[1]) }).ToList();
		Thing("FreeMode", Vector3.zero, go => go.Add<FreeMode>(f =>
		{
			// All four tunnel setups share the same costs list instance.
			f.allSetups = new[] { T.mediumTunnel, T.longTunnel, T.shortTunnel, T.bigTunnel }.Select(t => new FreeMode.TunnelSetup { tunnel = t, obstacleDifficults = costs }).ToList();
			f.allCollorsToFreeMode = Fog.ToList();
			f.health = Obs("BonusRepair Random 1 1"); f.fuel = Obs("BonusFuel Random 1 1"); f.note = Obs("BonusGaika Random 1 2"); f.rocket = Obs("BonusRocket Random 1 1");
			f.FuelProbability = 0.4f; f.HealthProbability = 0.3f; f.NoteProbability = 0.7f; f.RocketProbability = 0.2f;
		}), false);

		Kit.Prefab("PathICO/bossICO", go => go.Add<Image>(i => i.sprite = Kit.Sprite("boss icon")));
		Kit.Prefab("PathICO/smallTunnelICO", go => go.Add<Image>(i => i.sprite = Kit.Sprite("small tunnel icon")));
		Kit.Prefab("Weapons/Simple", go => { Look(go, "Rocket"); Kit.Audio(go, "rocket launch"); });
		// The 0.5 s one-shot sparks come with ParticleAutoDestruction, and the prefab is kept in
		// HitSparks for the drill.
		HitSparks = Kit.Prefab("HitSparks", go => { go.Add<ParticleSystem>(p => { p.loop = false; p.duration = 0.5f; }); go.Add<ParticleAutoDestruction>(); });
	}
}
