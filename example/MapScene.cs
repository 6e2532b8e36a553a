/*
 * Builds the "map" scene in code and drives a scripted run through it by turning the gaze and
 * advancing time, printing one status line per step. Build wires the player rig, the scrolling map
 * with eight level icons each tied to its own intro cutscene, the Next/Previous buttons, the
 * free-mode and skybox markers, the shop's four upgrade buttons with the craft visual, and the
 * mover between map and shop. Play loads the scene through Open, scrolls, looks at the skybox,
 * plays a level's cutscene into the level, then shops on a scratch save and finally opens free
 * mode on the real save. Show reads the static fields that Build fills, so it depends on Build
 * having run for the current scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level map and upgrade shop ("map"): MapUI with Next/Previous (ChangeMapUIPosition), the Arrow,
/// 8 level icons (MarkerForUIMap with StartCutSceneMarker), a free-mode LevelOpen, TestSkyBoxesMarker,
/// ChangePositionInMap between the map and the shop, 4 UpgradeButtons, UpgradeVisual and ShowMoney.
/// A level's cutscene ends by opening the level; `map reveal` shows the hidden map instead.
/// </summary>
public static class MapScene
{
	/// <summary>
	/// Static references filled by Build and read by Play, Show and the helpers; they always point
	/// at the most recently built scene's objects.
	/// </summary>
	public static Gaze gaze;
	public static GameObject rig;
	public static MapUI map;
	public static ChangeMapUIPosition next, previous;
	public static Arrow arrow;
	public static MarkerForUIMap[] levels;
	public static Cutscene[] cutscenes;
	public static SimpleMarkerForUIImage freeMode, skyMarker;
	public static TestSkyBoxesMarker sky;
	public static ChangePositionInMap mover;
	public static SimpleMarker toUpgrades, toMap;
	public static UpgradeButton[] upgrades;
	public static UpgradeVisual craft;
	public static ShowMoney money;
	/// <summary>
	/// Index t here matches the (DataSave.upgradeType)t casts in the craft parts and Upgrade, so
	/// the order of these names must follow that enum.
	/// </summary>
	public static readonly string[] kinds = { "Fuel", "Engine", "Armor", "Weapon" };
	/// <summary>`map reveal`: the scene holds the hidden map (MapUI.notVisible) that a cutscene reveals.</summary>
	public static bool reveal;

	public static void Build()
	{
		rig = Kit.Obj("Player");
		gaze = new Gaze(rig.transform, Vector3.zero);
		// The nut counter's Text sits under the rig, and Show prints its text as the current nuts.
		money = rig.Add<ShowMoney>(s => s.text = Kit.Text(rig.transform, "Nuts"));
		View.Music(null);
		var scroll = Kit.Obj("MapScroll");
		var panel = Kit.Obj("MapPanel", scroll.transform, new Vector3(0, 0.5f, 5)).Add<RectTransform>(r => r.sizeDelta = new Vector2(10, 4));
		var content = Kit.Obj("MapContent", panel).Add<RectTransform>();
		// The arrow has no parent and measures from the head camera; it is aimed at the last level
		// icon further down.
		arrow = Kit.Visual("Arrow", null).Add<Arrow>(a => { a.cameras = new[] { gaze.camera }; a.myPosition = gaze.head.transform; a.distanseToVirtualPlane = 1; a.radius = 0.3f; });
		var cuts = Kit.Obj("Cutscenes", null, new Vector3(0, 6, -10));
		levels = new MarkerForUIMap[8];
		cutscenes = new Cutscene[8];
		// Icons are spaced 4 apart inside the content and cutscenes 3 apart; icon i is named
		// "Level i+1" and its cutscene opens level index i.
		for (int i = 0; i < 8; i++)
		{
			var icon = levels[i] = View.Marker<MarkerForUIMap>(content, "Level " + (i + 1), new Vector3(4 * i, 0, 0), new Vector3(1.5f, 1.5f, 0.1f));
			// The RectTransform replaces the plain Transform, which is what makes the cast to
			// RectTransform on the next line valid.
			icon.gameObject.AddComponent<RectTransform>();
			icon.panel = panel; icon.markerImage = (RectTransform)icon.transform; icon.justOneCanWork = true;
			var cut = cutscenes[i] = Kit.Intro("Level" + (i + 1) + "Intro", cuts.transform, new Vector3(3 * i, 0, 0), 8, i);
			var cutCam = Kit.Obj("CutsceneCamera", cut.transform);
			// Each icon starts its own cutscene, moving the rig and hiding the map panel and arrow
			// it is given.
			icon.gameObject.Add<StartCutSceneMarker>(s =>
			{
				s.cutscene = cut; s.camTransform = rig.transform; s.cutSceneCamera = cutCam.transform; s.UIPanel = scroll.transform; s.arrow = arrow; s.sMarker = icon;
			});
		}
		arrow.Aim = levels[7].transform;
		map = scroll.Add<MapUI>(m =>
		{
			// Four scroll positions at x 0, -8, -16 and -24; with icons 4 apart, each step shifts
			// the content by two icons. positionsForLevels has nine entries, two per position and
			// three for the last.
			m.positions = Enumerable.Range(0, 4).Select(k => new Vector2(-8 * k, 0)).ToList();
			m.positionsForLevels = new List<int> { 0, 0, 1, 1, 2, 2, 3, 3, 3 };
			m.mapTransform = content; m.UIPanel = scroll.transform; m.arrow = arrow;
			if (reveal) { m.notVisible = true; m.imageToView = Kit.Image(scroll.transform, "NewLevel", "new level ahead"); }
		});
		if (reveal)
		{
			// The hidden map's scene: the arrow starts off, and a short cutscene's end event calls MakeVisible.
			arrow.gameObject.SetActive(false);
			// Play is called here, during Build, so the 3 s countdown to MakeVisible begins as the
			// scene is built.
			Kit.Obj("MapRevealCutscene").Add<Cutscene>(c => { c.duration = 3; c.endTarget = scroll; c.endMethod = "MakeVisible"; }).Play();
		}
		var on = Kit.Sprite("scroll_on");
		var off = Kit.Sprite("scroll_off");
		// map must already be assigned, because MapButton copies the static map into each button.
		next = map.Next = MapButton(scroll.transform, "Next", 4.5f, ChangeMapUIPosition.ButtonType.next, on, off);
		previous = map.Previous = MapButton(scroll.transform, "Previous", -4.5f, ChangeMapUIPosition.ButtonType.previous, on, off);
		freeMode = View.Marker<SimpleMarkerForUIImage>(scroll.transform, "Free Mode", new Vector3(0, 2.4f, 5));
		freeMode.gameObject.Add<LevelOpen>(l => { l.levelname = "game"; l.LevelId = 8; });
		skyMarker = View.Marker<SimpleMarkerForUIImage>(scroll.transform, "Skybox", new Vector3(-3, 2.4f, 5));
		skyMarker.loop = true; skyMarker.stopAtTheEnd = true;
		sky = skyMarker.gameObject.Add<TestSkyBoxesMarker>(t =>
		{
			t.skyboxes = new List<Material> { Kit.Mat("Sky_Cave"), Kit.Mat("Sky_Desert"), Kit.Mat("Sky_Night") };
			t.sMarker = skyMarker; t.name = Kit.Text(skyMarker.transform, "SkyName");
		});

		// The radial fill marks the way to the shop; the plain one, at x 20, sits beside the shop,
		// which is also at x 20.
		toUpgrades = FillMarker("Upgrades", new Vector3(3, 2.4f, 5), true);
		toMap = FillMarker("Back to map", new Vector3(20, 2.4f, 5), false);
		var shop = Kit.Obj("UpgradesPanel", null, new Vector3(20, 0, 5));
		var craftGo = Kit.Obj("Craft", null, new Vector3(20, -3, 6));
		// Four kinds with five parts each, named for example "FuelPart1"; Show counts the active
		// parts per kind.
		craft = craftGo.Add<UpgradeVisual>(v => v.upgrades = Enumerable.Range(0, 4).Select(t => new UpgradeVisual.UpgradeParts
		{
			upgradeType = (DataSave.upgradeType)t,
			parts = Enumerable.Range(1, 5).Select(k => Kit.Visual(kinds[t] + "Part" + k, craftGo.transform)).ToList()
		}).ToList());
		var filled = Kit.Sprite("mark_filled");
		// Built after craft because each UpgradeButton takes craft as its VisualUpgrade.
		upgrades = Enumerable.Range(0, 4).Select(t => Upgrade(shop.transform, t, filled)).ToArray();
		mover = Kit.Obj("MapMover").Add<ChangePositionInMap>(c =>
		{
			// PointIn at x 20 lines up with the shop; Show treats the rig as being in the shop
			// when it is within 0.5 of PointIn.
			c.PointOut = Kit.Obj("PointOut").transform; c.PointIn = Kit.Obj("PointIn", null, new Vector3(20, 0, 0)).transform;
			c.markerIn = toUpgrades; c.markerOut = toMap; c.UpgradesPanel = shop.transform; c.MapScrollPanels = scroll.transform; c.camera = rig.transform;
		});
	}

	static ChangeMapUIPosition MapButton(Transform parent, string name, float x, ChangeMapUIPosition.ButtonType type, Sprite on, Sprite off)
	{
		var m = View.Marker<SimpleMarkerForUIImage>(parent, name, new Vector3(x, -2.2f, 5));
		// Show reads this Image's sprite name to report the button's state.
		m.gameObject.Add<Image>(i => i.sprite = on);
		return m.gameObject.Add<ChangeMapUIPosition>(c => { c.myButtonType = type; c.sMarker = m; c.mapUi = map; c.enableButton = on; c.disableButton = off; });
	}

	/// <summary>A world marker whose fill is a mesh (ScrollImageSimple, or the radial one).</summary>
	static SimpleMarker FillMarker(string name, Vector3 at, bool radial)
	{
		var go = Kit.Obj(name, null, at);
		go.Add<BoxCollider>(c => { c.isTrigger = true; c.size = new Vector3(1.2f, 0.6f, 0.1f); });
		Kit.Text(go.transform, "Label", name);
		var fill = Kit.Visual("Fill", go.transform);
		if (radial) fill.Add<ScrollRadialImageSimple>(); else fill.Add<ScrollImageSimple>();
		return go.Add<SimpleMarker>(m => m.loop = true);
	}

	/// <summary>
	/// Kind t is placed at x -4.5 + 3t, giving -4.5, -1.5, 1.5 and 4.5, with its buy button 1.2
	/// below.
	/// </summary>
	static UpgradeButton Upgrade(Transform shop, int t, Sprite filled)
	{
		var root = Kit.Obj(kinds[t], shop, new Vector3(-4.5f + 3 * t, 0, 0));
		var main = View.Marker<SimpleMarkerForUIImage>(root.transform, kinds[t] + " upgrade", Vector3.zero, new Vector3(2, 1.2f, 0.1f));
		main.loop = true; main.stopAtTheEnd = true;
		var buyButton = Kit.Obj("BuyButton", root.transform, new Vector3(0, -1.2f, 0));
		var buy = View.Marker<SimpleMarkerForUIImage>(buyButton.transform, "Buy " + kinds[t], Vector3.zero, new Vector3(1.6f, 0.6f, 0.1f));
		return root.Add<UpgradeButton>(u =>
		{
			u.SMarkerMain = main; u.SMarkerBuy = buy; u.nextButton = buyButton.transform; u.upgradeType = (DataSave.upgradeType)t;
			u.Name = Kit.Text(root.transform, "Name", kinds[t]); u.NameColor = Color.grey;
			u.ImageToScaleWhenILook = Kit.Image(root.transform, "Icon", kinds[t].ToLower()).transform;
			u.DescriptionPanel = Kit.Image(root.transform, "DescriptionPanel", "panel").transform;
			u.TextDescription = Kit.Text(root.transform, "Description");
			u.TextMoney = Kit.Text(root.transform, "Price");
			u.TextBuy = Kit.Text(buy.transform, "BuyPrice");
			u.UpgradeStates = Enumerable.Range(1, 5).Select(k => Kit.Image(root.transform, "Mark" + k, "mark_empty").gameObject).ToList();
			u.fillUpgradeState = filled;
			u.notEnoufhtMoney = Kit.Text(root.transform, "NotEnough", "Not enough nuts").transform;
			u.TopGrade = Kit.Text(root.transform, "TopGrade", "Top grade").transform;
			// Both notices start hidden; Show only prints them once they become active.
			u.notEnoufhtMoney.gameObject.SetActive(false); u.TopGrade.gameObject.SetActive(false);
			u.newColliderCenter = new Vector3(0, -0.6f, 0); u.newColliderSize = new Vector3(2, 2.4f, 0.1f);
			u.VisualUpgrade = craft;
		});
	}

	/// <summary>
	/// The map on the user's save (start position, scrolling, arrow, skybox, a level's cutscene into the
	/// level), then the shop on a scratch save stocked with 110 nuts through DataSave.AddMoney (the user's
	/// save is left as it is), and last the free-mode marker's LevelOpen. `reveal`: the hidden map, shown by MakeVisible.
	/// </summary>
	public static void Play(string[] args)
	{
		DataSave.loaded = false;
		Kit.Say(View.Save());
		// Set before Open so that Build sees the current choice when the scene is built.
		reveal = args.Length > 0 && args[0] == "reveal";
		Open();
		if (reveal)
		{
			// With 1 s already spent in Open, 2.5 s more reaches 3.5 s, past the reveal cutscene's
			// 3 s.
			Run("cutscene over", 2.5f);
			Run("6 s later", 6f);
			Run("10 s after that", 10f);
			// Cleared so that any later build in the same process gets the normal map.
			reveal = false;
			return;
		}
		// Each loop stops when its button greys out (Hide), capped at four tries, so the run walks
		// to one end of the map and back.
		for (int i = 0; i < 4 && !next.Hide; i++) Next();
		for (int i = 0; i < 4 && !previous.Hide; i++) Previous();
		LookAt(skyMarker, "look at Skybox", 1.3f);
		LookAt(skyMarker, "still looking", 1f);
		LookAway();
		LookAt(skyMarker, "look at Skybox again", 1.3f);
		LookAway();
		LookAt(levels[1], "look at Level 2", 1.4f);
		Run("cutscene", 2f);
		View.IntoLevel("cutscene over", 6f);

		// The purchases below change only the scratch save, so the user's nut count is left as it
		// is.
		View.UseScratchSave();
		DataSave.AddMoney(110);
		Kit.Say("shop on a scratch save: DataSave.AddMoney(110); " + View.Save());
		Open();
		LookAt(toUpgrades, "look at Upgrades", 0.5f);
		Run("to the shop", 2.2f);
		LookAway();
		Buy(0);
		// Repeated weapon buys step through its marks and show whichever of the NotEnough and
		// TopGrade notices turns on.
		for (int i = 0; i < 5; i++) Buy(3);
		LookAt(upgrades[3].SMarkerMain, "look at Weapon", 1.3f);
		LookAt(upgrades[1].SMarkerMain, "look at Engine", 1.3f);
		LookAway();
		gaze.Look(toMap.transform);
		Host.Run(1.2f);
		Run("look at Back to map", 1.5f);
		// Switched back before free mode so that opening the level reads the user's own save.
		View.UseRealSave();
		LookAt(freeMode, "look at Free Mode", 1.5f);
		Kit.Say("MainFlowController.LevelNumber " + MainFlowController.LevelNumber);
	}

	public static void Open()
	{
		Host.LoadScene("map");
		Run("map open", 1f);
	}

	/// <summary>Looks at Next (or Previous) until it fires, then away while the map moves.</summary>
	public static void Next() { Scroll(next); }
	public static void Previous() { Scroll(previous); }
	/// <summary>
	/// Holds the look for 1.2 s so the button fires, then looks away before printing so the map's
	/// movement is not retriggered.
	/// </summary>
	static void Scroll(ChangeMapUIPosition button)
	{
		gaze.Look(button.transform);
		Host.Run(1.2f);
		LookAway();
		Show("look at " + button.name);
	}

	/// <summary>Looks at an upgrade until its buy button shows, then at the buy button until the nuts change.</summary>
	public static void Buy(int kind)
	{
		var u = upgrades[kind];
		LookAt(u.SMarkerMain, "look at " + kinds[kind], 0.5f);
		Run("act", 0.8f);
		// The count is taken before looking at the buy button, so the wait ends on the first
		// change it causes, or after 2.5 s if nothing changes.
		int nuts = DataSave.GetMoney();
		gaze.Look(u.SMarkerBuy.transform);
		Host.RunUntil(() => DataSave.GetMoney() != nuts, 2.5f);
		Host.Run(0.4f);
		Show("buy " + kinds[kind], u);
		LookAway();
	}

	public static void LookAt(Component target, string step, float seconds)
	{
		gaze.Look(target.transform);
		Run(step, seconds);
	}

	/// <summary>Looks at an empty spot low in front, between the buttons.</summary>
	public static void LookAway()
	{
		// A point 5 ahead of the rig and 1.2 below it, clear of every marker.
		gaze.Look(rig.transform.position + new Vector3(0, -1.2f, 5));
		Host.Run(0.6f);
	}

	public static void Run(string step, float seconds)
	{
		Host.Run(seconds);
		Show(step);
	}

	/// <summary>The map while the camera is at the map, the shop while it is at the shop.</summary>
	public static void Show(string step, UpgradeButton bought = null)
	{
		// The Unity bool test on map is false for both a destroyed object and null, so a scene
		// left behind goes to View.Elsewhere.
		if (Host.CurrentScene != "map" || !map) { View.Elsewhere(step); return; }
		string line = step + ": nuts " + money.text.text;
		// The rig's position decides what is printed: near PointIn it prints the shop, otherwise
		// the map.
		if (Vector3.Distance(rig.transform.position, mover.PointIn.position) < 0.5f)
		{
			line += ", craft " + string.Join(" ", craft.upgrades.Select((p, t) => kinds[t] + " " + p.parts.Count(g => g.activeSelf) + "/5")) + ", Back " + View.On(toMap) + " " + View.Fill(toMap);
			// Only upgrades that were just bought or whose markers are being watched are listed,
			// to keep the line short.
			foreach (var u in upgrades.Where(b => b == bought || ((SimpleMarkerForUIImage)b.SMarkerMain).watched || ((SimpleMarkerForUIImage)b.SMarkerBuy).watched))
			{
				// Each mark prints "#" when its sprite is the filled one and "-" otherwise, so
				// three filled marks print "###--".
				line += " | " + u.Name.text + " Lv " + u.UpgradedState + " " + string.Concat(u.UpgradeStates.Select(g => g.GetComponent<Image>().sprite == u.fillUpgradeState ? "#" : "-"))
					+ " " + View.Fill(u.SMarkerMain) + ": \"" + (View.Seen(u.TextDescription) ? u.TextDescription.text : "") + "\""
					+ ", price " + (View.Seen(u.TextMoney) ? u.TextMoney.text + (u.TextMoney.color.g < 0.5f ? " (red)" : "") : "hidden")
					+ ", buy button " + (View.Seen(u.nextButton) ? u.TextBuy.text + " " + View.Fill(u.SMarkerBuy) : "hidden")
					+ (u.notEnoufhtMoney.gameObject.activeSelf ? ", " + u.notEnoufhtMoney.GetComponent<Text>().text : "")
					+ (u.TopGrade.gameObject.activeSelf ? ", " + u.TopGrade.GetComponent<Text>().text : "");
			}
		}
		else
		{
			// An icon is listed only if it is seen and its position falls inside the camera's
			// view, for example "L1,L2".
			var shown = levels.Where(l => View.Seen(l) && InView(l.transform.position)).Select(l => l.name.Replace("Level ", "L"));
			line += ", map " + map.currentIndex + " at x " + map.mapTransform.localPosition.x.ToString("0.0") + " showing " + string.Join(",", shown)
				+ ", Previous " + Button(previous) + ", Next " + Button(next) + ", arrow " + (arrow.gameObject.activeSelf && arrow.GetComponent<Renderer>().enabled ? "shown" : "hidden")
				+ ", sky " + (RenderSettings.skybox ? RenderSettings.skybox.name : "-") + " " + View.Fill(skyMarker) + ", Upgrades " + View.On(toUpgrades) + " " + View.Fill(toUpgrades) + (map.imageToView ? ", " + map.imageToView.name + " " + View.On(map.imageToView) : "");
			var playing = cutscenes.FirstOrDefault(c => c.isPlaying);
			// Prints the object the rig sits under while a cutscene is playing.
			if (playing) line += ", cutscene " + playing.name + " playing, camera under " + rig.transform.parent.name;
		}
		Kit.Say(line);
	}

	static string Button(ChangeMapUIPosition b)
	{
		// For example "on (scroll_on)" followed by the marker's fill, or "greyed" once Hide is
		// set.
		return (b.Hide ? "greyed" : "on") + " (" + b.GetComponent<Image>().sprite.name + ") " + View.Fill(b.sMarker);
	}

	static bool InView(Vector3 p)
	{
		var v = gaze.camera.WorldToViewportPoint(p);
		// The point must be in front of the camera (z > 0) and inside the 0–1 viewport on both
		// axes; (0.5, 0.5, 3) passes, while any negative z fails.
		return v.z > 0 && v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1;
	}
}
