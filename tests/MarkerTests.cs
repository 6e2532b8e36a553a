/*
 * Checks the gaze markers' fill and fire rules, partly in the map scene and partly in an almost
 * empty one where the tests build their own markers. Empty loads a scene and makes a Gaze; Simple
 * and UI place markers 5 units ahead at a given x; Fill reads a marker's progress whichever kind
 * it is. Look aims the gaze at a component, optionally shifted in x, and runs time, while Away
 * aims below every marker so that fills drain.
 */
using UnityEngine;
using Xunit;

/// <summary>The gaze markers and their fill and fire rules.</summary>
public class MarkerTests : GameTest
{
	Gaze gaze;

	/// <summary>An empty scene with the player's head: markers are added by the tests.</summary>
	void Empty()
	{
		Host.LoadScene("Cutscene_01");
		// The gaze field is set here or taken from MapScene; Look and Away use it, so one of the
		// two must come first.
		Host.Build(() => gaze = new Gaze(null, Vector3.zero));
	}

	static SimpleMarker Simple(float x, bool fill, System.Action<SimpleMarker> set = null)
	{
		SimpleMarker m = null;
		Host.Build(() =>
		{
			var go = Kit.Obj("Simple", null, new Vector3(x, 0, 5));
			// A thin 1 by 1 trigger box gives the gaze something to hit.
			go.Add<BoxCollider>(c => { c.isTrigger = true; c.size = new Vector3(1, 1, 0.1f); });
			// Without this child the marker has no fill, and it fires as soon as it is looked at.
			if (fill) Kit.Visual("Fill", go.transform).Add<ScrollImageSimple>();
			m = go.Add(set);
		});
		return m;
	}

	static SimpleMarkerForUIImage UI(float x, System.Action<SimpleMarkerForUIImage> set)
	{
		SimpleMarkerForUIImage m = null;
		Host.Build(() => set(m = View.Marker<SimpleMarkerForUIImage>(null, "UI", new Vector3(x, 0, 5))));
		return m;
	}

	static float Fill(Marker m)
	{
		// UI markers keep progress in image.fillAmount, the others in the range of a
		// ScrollImageSimple child.
		return m is SimpleMarkerForUIImage u ? u.image.fillAmount : m.GetComponentInChildren<ScrollImageSimple>().range;
	}

	void Look(Component c, float seconds, float offset = 0)
	{
		gaze.Look(c.transform.position + new Vector3(offset, 0, 0));
		Host.Run(seconds);
	}
	void Away() { gaze.Look(new Vector3(0, -6, 5)); Host.Run(0.2f); }

	[Fact]
	public void GazeMarker_FillsWhileLooked_FiresWhenFull_DrainsAway_StopsAtTheEnd_AndLoops()
	{
		MapScene.Open();
		gaze = MapScene.gaze;
		var m = MapScene.skyMarker;
		// The fill gains about 1 per second: 0.5 s gives about half, and 0.2 s away takes it down
		// to 0.2–0.4.
		Look(m, 0.5f);
		Assert.InRange(m.image.fillAmount, 0.4f, 0.6f);
		Assert.Equal("Sky_Cave", RenderSettings.skybox.name);
		Away();
		Assert.InRange(m.image.fillAmount, 0.2f, 0.4f);
		Host.Run(0.4f);
		Assert.Equal(0, m.image.fillAmount);
		// A full fill fires and moves the sky from Sky_Cave to Sky_Desert; held another 1.5 s, it
		// stays full without firing again.
		Look(m, 1.1f);
		Assert.Equal("Sky_Desert", RenderSettings.skybox.name);
		Assert.Equal("Sky_Desert", MapScene.sky.name.text);
		Host.Run(1.5f);
		Assert.Equal(1, m.image.fillAmount);
		Assert.Equal("Sky_Desert", RenderSettings.skybox.name);
		Away();
		// After a short look away, 0.3 s of looking fires again and moves on to Sky_Night.
		Look(m, 0.3f);
		Assert.Equal("Sky_Night", RenderSettings.skybox.name);
		Assert.Contains("sound: button_play [ButtonPlay]", Output);
	}

	[Fact]
	public void SimpleMarker_FiresOnce_OrAgainWhenLooped_AndWithoutAFillAtOnce()
	{
		Empty();
		int once = 0, looped = 0, bare = 0;
		var a = Simple(-3, true);
		var b = Simple(0, true, m => m.loop = true);
		var c = Simple(3, false);
		a.markerAction += () => once++;
		b.markerAction += () => looped++;
		c.markerAction += () => bare++;
		// In 2.5 s the plain marker fires once and turns off, while the looped one fires twice and
		// stays on.
		Look(a, 2.5f);
		Assert.Equal(1, once);
		Assert.False(a.enabled);
		Look(b, 2.5f);
		Assert.Equal(2, looped);
		Assert.True(b.enabled);
		// The marker without a fill fires within 0.05 s and not again over the next 1.5 s.
		Look(c, 0.05f);
		Assert.Equal(1, bare);
		Host.Run(1.5f);
		Assert.Equal(1, bare);
	}

	[Fact]
	public void Markers_WithDist_TakeTheGazeOnlyNearTheirCentre()
	{
		Empty();
		int inS = 0, inU = 0;
		var s = Simple(-2, true, m => m.dist = 0.2f);
		var u = UI(2, m => m.dist = 0.2f);
		s.markerIn += () => inS++;
		u.markerIn += () => inU++;
		// Looking 0.4 off centre, beyond a dist of 0.2, still raises the simple marker's markerIn
		// but gives it no fill.
		Look(s, 0.5f, 0.4f);
		Assert.NotEqual(0, inS);
		Assert.Equal(0, Fill(s));
		Look(s, 0.5f);
		Assert.InRange(Fill(s), 0.25f, 0.5f);
		Away();
		Look(u, 0.5f, 0.4f);
		// The UI marker, looked at 0.4 off centre, gets neither markerIn nor fill.
		Assert.Equal(0, inU);
		Assert.Equal(0, Fill(u));
		Look(u, 0.5f);
		Assert.Equal(1, inU);
		Assert.InRange(Fill(u), 0.25f, 0.5f);
	}

	[Fact]
	public void UIMarker_DoesNotWork_FillsWithoutFiring_RefreshClearsIt_DoesNotFillMarkerFreezes()
	{
		Empty();
		int fired = 0;
		var u = UI(0, m => m.doesNotWork = true);
		u.markerAction += () => fired++;
		Look(u, 1.5f);
		// With doesNotWork the marker fills to 1 but does not fire.
		Assert.Equal(1, u.image.fillAmount);
		Assert.Equal(0, fired);
		// Refresh empties the fill and clears doesNotWork, so the next full fill fires once and
		// turns the marker off.
		u.Refresh();
		Assert.Equal(0, u.image.fillAmount);
		Assert.False(u.doesNotWork);
		Away();
		Look(u, 1.2f);
		Assert.Equal(1, fired);
		Assert.False(u.enabled);
		u.Refresh();
		Assert.True(u.enabled);
		Away();
		Look(u, 0.5f);
		float half = u.image.fillAmount;
		Assert.InRange(half, 0.4f, 0.6f);
		// doesNotFillMarker freezes the fill at its current level without firing.
		u.doesNotFillMarker = true;
		Host.Run(1f);
		Assert.Equal(half, u.image.fillAmount);
		Assert.Equal(1, fired);
	}

	[Fact]
	public void MapMarker_WorksOnlyInsideThePanelSpan_AndOneAtATime()
	{
		MapScene.Open();
		gaze = MapScene.gaze;
		var l = MapScene.levels;
		// The second level sits 0.6 to the right of the first and the third 2.5 above it.
		l[1].transform.position = l[0].transform.position + new Vector3(0.6f, 0, 0);
		l[2].transform.position = l[0].transform.position + new Vector3(0, 2.5f, 0);
		// Looking 0.3 to the right of the first level lands between the two; only one of them
		// fills.
		Look(l[0], 0.5f, 0.3f);
		Assert.InRange(Fill(l[0]) + Fill(l[1]), 0.4f, 0.6f);
		Assert.True(Fill(l[0]) == 0 || Fill(l[1]) == 0);
		var other = Fill(l[0]) == 0 ? l[0] : l[1];
		Away();
		Host.Run(0.5f);
		// Looking 0.5 beyond the empty one, on its far side, fills it.
		Look(other, 0.5f, other == l[0] ? -0.5f : 0.5f);
		Assert.InRange(Fill(other), 0.4f, 0.6f);
		Away();
		Look(l[2], 0.5f);
		// The marker 2.5 above stays empty even when looked at dead centre.
		Assert.Equal(0, Fill(l[2]));
		Away();
	}
}
