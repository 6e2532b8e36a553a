using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Unity's part: registers the scenes, loads the one asked for, runs frames at a fixed step with a fixed
/// seed, and moves the player's gaze. Usage: dotnet run --project example -- SCENE [ARGS] [--seed N]
/// </summary>
public static class Program
{
	public const string Usage = "scenes: menu [first|progress] | map [reveal] | game 1..8 [crash] | game free [crash] | store | effects   (--seed N)";

	public static int Main(string[] args)
	{
		var list = args.ToList();
		int seed = 1;
		int at = list.IndexOf("--seed");
		if (at >= 0 && at + 1 < list.Count) { seed = int.Parse(list[at + 1]); list.RemoveRange(at, 2); }
		string dir = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
		if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".tunnel-drill");
		PlayerPrefs.FilePath = Path.Combine(dir, "playerprefs.txt");
		return Run(list.ToArray(), seed) ? 0 : 1;
	}

	/// <summary>Starts one scene's run; false for an unknown scene.</summary>
	public static bool Run(string[] args, int seed)
	{
		Host.Reset();
		UnityEngine.Random.InitState(seed);
		Kit.Hook();
		Scenes.Register();
		string scene = args.Length > 0 ? args[0] : "";
		string[] rest = args.Skip(1).ToArray();
		switch (scene)
		{
			case "menu": MenuScene.Play(rest); return true;
			case "map": MapScene.Play(rest); return true;
			case "game": return GameScene.Play(rest);
			case "store": StoreScene.Play(rest); return true;
			case "effects": EffectsScene.Play(rest); return true;
		}
		Console.Error.WriteLine(Usage);
		return false;
	}
}

/// <summary>The build's scene list: every name the scripts load is registered, so a load shows in the output.</summary>
public static class Scenes
{
	public static void Register()
	{
		Host.AddScene("menu", MenuScene.Build);
		Host.AddScene("map", MapScene.Build);
		Host.AddScene("game", GameScene.Build);
		Host.AddScene("store", StoreScene.Build);
		Host.AddScene("effects", EffectsScene.Build);
		// "Cutscene_0N" plays level N's intro as it loads and opens level N at its end.
		for (int i = 1; i <= 8; i++)
		{
			int level = i;
			Host.AddScene("Cutscene_0" + i, () => Kit.Intro("Level" + level + "Intro", null, Vector3.zero, 8, level - 1).Play());
		}
		Host.AddScene("Cutscene_09", () => { });
	}
}
