using System.Linq;
using UnityEngine;

/// <summary>
/// The effects demo ("effects"): Demo's IMGUI toolbar over four effect prefabs. Explosion and Sparks
/// carry ParticleAutoDestruction and end themselves; Fire and Smoke loop, so Demo destroys them on a
/// switch. Their parts use OffObjectAfterTime, PrefabDisabler and RandomRotator.
/// </summary>
public static class EffectsScene
{
	public static Demo demo;
	public static GameObject[] effects;

	public static void Build()
	{
		if (effects == null || !effects[0])
			effects = new[]
			{
				Effect("Explosion", 1f, go =>
				{
					Kit.Visual("Flash", go.transform).Add<OffObjectAfterTime>(o => o.time = 0.3f);
					Particles(Kit.Obj("Debris", go.transform), 2f).gameObject.Add<RandomRotator>(r => r.speed = 1);
				}),
				Effect("Fire", 0, go =>
				{
					Particles(Kit.Obj("Embers", go.transform), 0).gameObject.Add<RandomRotator>(r => r.speed = 2);
					Kit.Visual("Preview", go.transform).Add<PrefabDisabler>();
				}),
				Effect("Sparks", 0.5f, null),
				Effect("Smoke", 0, go => Kit.Visual("Puff", go.transform).Add<OffObjectAfterTime>(o => o.time = 1f)),
			};
		demo = Kit.Obj("Demo", null, new Vector3(0, 0, 5)).Add<Demo>(d => d.effects = effects);
	}

	/// <summary>A prefab whose particles play for `seconds` (0: looped); a timed one destroys itself when they stop.</summary>
	static GameObject Effect(string name, float seconds, System.Action<GameObject> parts)
	{
		return Kit.Prefab(name, go =>
		{
			Particles(go, seconds);
			if (seconds > 0) go.Add<ParticleAutoDestruction>();
			if (parts != null) parts(go);
		});
	}

	static ParticleSystem Particles(GameObject go, float seconds)
	{
		return go.Add<ParticleSystem>(p => { p.loop = seconds <= 0; p.duration = seconds > 0 ? seconds : 5; });
	}

	public static void Play(string[] args)
	{
		Open();
		Run("0.5 s later", 0.5f);
		Click("Fire");
		Run("2 s later", 2f);
		Click("Sparks");
		Run("1 s later", 1f);
		Click("Smoke");
		Run("1.5 s later", 1.5f);
		Click("Explosion");
		Run("2.5 s later", 2.5f);
	}

	public static void Open()
	{
		Host.LoadScene("effects");
		Run("effects open", 0.1f);
	}

	/// <summary>A click on the toolbar button with this label, then a few frames.</summary>
	public static void Click(string label)
	{
		Host.ClickButton(label);
		Run("click " + label, 0.1f);
	}

	public static void Run(string step, float seconds)
	{
		Host.Run(seconds);
		Show(step);
	}

	/// <summary>The live effect instances with the state of their particles and parts.</summary>
	public static void Show(string step)
	{
		var live = Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.name.EndsWith("(Clone)"));
		Kit.Say(step + ": " + (live.Any() ? string.Join("; ", live.Select(Describe)) : "no effect"));
	}

	static string Describe(Transform t)
	{
		var parts = t.Cast<Transform>().Select(c => c.name + (c.gameObject.activeSelf ? "" : " off")
			+ (c.GetComponent<RandomRotator>() ? " turned " + Quaternion.Angle(Quaternion.identity, c.rotation).ToString("0") + "°" : ""));
		return t.name + " (" + (t.GetComponent<ParticleSystem>().isStopped ? "stopped" : "playing") + (parts.Any() ? ", " + string.Join(", ", parts) : "") + ")";
	}
}
