/*
 * Drives the map scene through the player's gaze: scrolling the level map, the timed reveal of a
 * hidden map, and the upgrade shop. The tests aim the gaze with MapScene's LookAt and LookAway,
 * let time run, then check the map's offset, button sprites and colliders, which cutscene plays,
 * the shop texts and what DataSave holds. Shop prepares the money and walks the camera rig to the
 * shop before each shop test, and Marks turns an upgrade's grade row into a short string to
 * compare.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using M = MapScene;

/// <summary>The level map and the upgrade shop.</summary>
public class MapTests : GameTest
{
	/// <summary>
	/// The arrow counts as shown only when its object is active and its renderer enabled; either
	/// one alone hides it.
	/// </summary>
	static bool ArrowShown { get { return M.arrow.gameObject.activeSelf && M.arrow.GetComponent<Renderer>().enabled; } }

	/// <summary>Opens the map with these nuts and moves to the shop.</summary>
	static void Shop(int nuts)
	{
		DataSave.LoadData();
		DataSave.AddMoney(nuts);
		M.Open();
		// The walk needs the look, 2.2 s of travel and then LookAway, so that no marker is left
		// filling when the test starts.
		M.LookAt(M.toUpgrades, "look at Upgrades", 0.5f);
		M.Run("to the shop", 2.2f);
		M.LookAway();
	}

	/// <summary>
	/// One character per grade: "#" when its image has the filled sprite, "-" otherwise, so one
	/// grade bought of five reads "#----".
	/// </summary>
	static string Marks(UpgradeButton u) { return string.Concat(u.UpgradeStates.Select(g => g.GetComponent<Image>().sprite == u.fillUpgradeState ? "#" : "-")); }

	[Fact]
	public void LevelMap_StartsAtTheFinishedLevels_ScrollsWithGreyedEnds_AndOpensALevel()
	{
		DataSave.LoadData();
		// Two finished levels open the map at index 1; each index moves the map -8 in x, so index
		// 1 is at -8 and index 3 at -24.
		DataSave.SetLevelFinished(2);
		M.Open();
		Assert.Equal(1, M.map.currentIndex);
		Assert.Equal(-8f, M.map.mapTransform.localPosition.x, 2);
		Assert.False(M.previous.Hide);
		Assert.True(ArrowShown);
		Assert.True(M.arrow.transform.position.x > 0.2f);
		// Three steps from 1 stop at the last index, 3, where Next greys to scroll_off and its
		// collider turns off.
		M.Next(); M.Next(); M.Next();
		Assert.Equal(3, M.map.currentIndex);
		Assert.Equal(-24f, M.map.mapTransform.localPosition.x, 2);
		Assert.True(M.next.Hide);
		Assert.Equal("scroll_off", M.next.GetComponent<Image>().sprite.name);
		Assert.False(M.next.GetComponent<Collider>().enabled);
		Assert.False(ArrowShown);
		// Four steps back from 3 stop at 0, hiding Previous and bringing Next back to scroll_on.
		M.Previous(); M.Previous(); M.Previous(); M.Previous();
		Assert.Equal(0, M.map.currentIndex);
		Assert.True(M.previous.Hide);
		Assert.False(M.next.Hide);
		Assert.Equal("scroll_on", M.next.GetComponent<Image>().sprite.name);
		Assert.True(ArrowShown);
		M.Next();
		Assert.False(M.previous.Hide);
		Assert.True(M.previous.GetComponent<Collider>().enabled);
		// a scroll button without a marker (only greyed on and off) leaves with the scene
		Host.Build(() => Kit.Obj("Plain").Add<ChangeMapUIPosition>());

		// Looking at level 2 plays only its cutscene, moves the rig under that cutscene's
		// transform and hides the arrow; the level opens within 8 s.
		M.LookAt(M.levels[1], "look at Level 2", 1.4f);
		Assert.True(M.cutscenes[1].isPlaying);
		Assert.False(M.cutscenes[0].isPlaying);
		Assert.Same(M.cutscenes[1].transform, M.rig.transform.parent.parent);
		Assert.False(M.arrow.gameObject.activeSelf);
		Assert.Equal("Level 2", LevelOpened(8f));
		Assert.Empty(Host.Exceptions);
		M.Open();
		M.LookAt(M.freeMode, "look at Free Mode", 1.3f);
		Assert.Equal("game", Host.CurrentScene);
		// Free mode opens the game scene as level 8.
		Assert.Equal(8, MainFlowController.LevelNumber);
	}

	[Fact]
	public void HiddenMap_ClearedAtStart_ShowsItsPanel6sAfterTheCutscene_AndTheImageAndArrow10sLater()
	{
		// reveal is reset in finally so that later tests get the normal map even if Open throws.
		M.reveal = true;
		try { M.Open(); }
		finally { M.reveal = false; }
		var image = M.map.imageToView;
		Assert.False(View.Seen(M.levels[0]));
		Assert.False(View.Seen(image));
		Assert.False(M.levels[0].GetComponent<Collider>().enabled);
		// At 7.9 s the first level is still hidden; by 8.8 s it shows and its collider is on,
		// while the image and arrow stay hidden.
		Host.Run(7.9f);
		Assert.False(View.Seen(M.levels[0]));
		Host.Run(0.9f);
		Assert.True(View.Seen(M.levels[0]));
		Assert.True(M.levels[0].GetComponent<Collider>().enabled);
		Assert.False(View.Seen(image));
		Assert.False(M.arrow.gameObject.activeSelf);
		Host.Run(9f);
		Assert.False(M.arrow.gameObject.activeSelf);
		// Only at 18.8 s, not at 17.8 s, do the image and arrow appear.
		Host.Run(1f);
		Assert.True(View.Seen(image));
		Assert.True(M.arrow.gameObject.activeSelf);
		Assert.Equal("Untagged", image.tag);
	}

	[Fact]
	public void UpgradeShop_LookActBuy_TakesTheNuts_AndShowsTheNewGrade()
	{
		Shop(25);
		Assert.Equal(M.mover.PointIn.position, M.rig.transform.position);
		Assert.True(View.Seen(M.toMap));
		var fuel = M.upgrades[0];
		M.LookAt(fuel.SMarkerMain, "look at Fuel", 0.5f);
		Assert.EndsWith("Lv.0", fuel.TextDescription.text);
		Assert.True(View.Seen(fuel.TextDescription));
		// The first fuel grade costs 10, and the buy button shows only after the "act" step.
		Assert.Equal("10", fuel.TextMoney.text);
		Assert.False(View.Seen(fuel.nextButton));
		M.Run("act", 0.8f);
		Assert.True(View.Seen(fuel.nextButton));
		Assert.Equal("10", fuel.TextBuy.text);
		M.gaze.Look(fuel.SMarkerBuy.transform);
		Host.Run(1.5f);
		// Buying spends 10 of the 25 nuts, leaving 15; the first grade mark fills and only the
		// first craft part shows.
		Assert.Equal(15, DataSave.GetMoney());
		Assert.Equal("15", M.money.text.text);
		Assert.Equal(1, fuel.UpgradedState);
		Assert.Equal("#----", Marks(fuel));
		Assert.Equal(new[] { true, false, false, false, false }, M.craft.upgrades[0].parts.Select(p => p.activeSelf));
		M.LookAway();
		M.LookAt(fuel.SMarkerMain, "look again", 0.5f);
		Assert.EndsWith("Lv.1", fuel.TextDescription.text);
		// The price shown now is 15, the cost of the next grade.
		Assert.Equal("15", fuel.TextMoney.text);
		DataSave.loaded = false;
		Assert.Equal(1, DataSave.currentUpgradeId(DataSave.upgradeType.fuel));
	}

	[Fact]
	public void UpgradeShop_TooFewNuts_AndTopGrade_NeitherFillsNorOffersToBuy()
	{
		DataSave.LoadData();
		DataSave.AddMoney(100);
		for (int i = 0; i < 5; i++) DataSave.BuyUpgrade(DataSave.getNextUpgrade(DataSave.upgradeType.weapon));
		Shop(9);
		var engine = M.upgrades[1];
		// With 9 nuts against a price of 10, the warning shows, the marker does not fill and the
		// price turns red.
		Assert.True(engine.notEnoufhtMoney.gameObject.activeSelf);
		M.LookAt(engine.SMarkerMain, "look at Engine", 1.5f);
		Assert.Equal(0, ((SimpleMarkerForUIImage)engine.SMarkerMain).image.fillAmount);
		Assert.Equal("10", engine.TextMoney.text);
		Assert.True(engine.TextMoney.color.r > 0.9f && engine.TextMoney.color.g < 0.1f);
		Assert.False(View.Seen(engine.nextButton));
		M.LookAway();

		var weapon = M.upgrades[3];
		// After five weapon purchases all five marks are filled and five craft parts show.
		Assert.True(weapon.TopGrade.gameObject.activeSelf);
		Assert.Equal("#####", Marks(weapon));
		Assert.Equal(5, M.craft.upgrades[3].parts.Count(p => p.activeSelf));
		M.LookAt(weapon.SMarkerMain, "look at Weapon", 1.5f);
		Assert.Equal("Better Weapon increases Precision", weapon.TextDescription.text);
		Assert.False(weapon.TextMoney.gameObject.activeSelf);
		Assert.False(View.Seen(weapon.nextButton));
		// Neither refusal spends money: the 9 nuts remain.
		Assert.Equal(9, DataSave.GetMoney());
	}
}
