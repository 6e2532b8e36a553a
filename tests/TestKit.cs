using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, as Unity's is: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the way the example starts a run: a fresh world, its own PlayerPrefs file, the
/// fixed seed and the scenes registered; the printed lines are kept for the test to read.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly List<string> lines = new List<string>();
	readonly string prefs = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N") + ".txt");

	protected GameTest()
	{
		PlayerPrefs.FilePath = prefs;
		DataSave.loaded = false;
		Host.Reset();
		UnityEngine.Random.InitState(1);
		Kit.Output = lines.Add;
		Kit.Hook();
		Scenes.Register();
	}

	protected string Output { get { return string.Join("\n", lines); } }

	/// <summary>Runs until a cutscene's end has opened the level scene, and reads the level's label.</summary>
	protected static string LevelOpened(float seconds)
	{
		Xunit.Assert.True(Host.RunUntil(() => Host.CurrentScene == "game", seconds));
		Host.Run(0.1f);
		return MainFlowController.currentFlowController.testText.text;
	}

	public void Dispose()
	{
		Host.Reset();
		Kit.Output = Console.WriteLine;
		if (File.Exists(prefs)) File.Delete(prefs);
	}
}
