/*
 * Drives the effects demo through its toolbar and checks which effects are live by the names of
 * their root clones: effects that keep running are replaced when another is picked, and the others
 * end on their own after a short wait.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using E = EffectsScene;

/// <summary>The effects demo.</summary>
public class EffectsTests : GameTest
{
	/// <summary>
	/// Joins the names of live root clones, sorted and without the "(Clone)" suffix, with commas.
	/// The order they were created in does not matter, and an empty scene gives "".
	/// </summary>
	static string Live()
	{
		return string.Join(",", Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.name.EndsWith("(Clone)"))
			.Select(t => t.name.Replace("(Clone)", "")).OrderBy(n => n));
	}

	[Fact]
	public void EffectsDemo_ToolbarSwitches_LoopedOnesAreDestroyed_OthersEndThemselves()
	{
		E.Open();
		Assert.Equal("Explosion", Live());
		var flash = GameObject.Find("Flash");
		var debris = GameObject.Find("Debris").transform;
		E.Run("later", 0.4f);
		Assert.False(flash.activeSelf);
		Assert.True(Quaternion.Angle(Quaternion.identity, debris.rotation) > 5);
		E.Click("Fire");
		Assert.Equal("Explosion,Fire", Live());
		Assert.False(GameObject.Find("Fire(Clone)").transform.Find("Preview").gameObject.activeSelf);
		E.Run("later", 2f);
		Assert.Equal("Fire", Live());
		E.Click("Sparks");
		Assert.Equal("Sparks", Live());
		E.Run("later", 0.6f);
		Assert.Equal("", Live());
		E.Click("Smoke");
		E.Click("Explosion");
		Assert.Equal("Explosion", Live());
	}
}
