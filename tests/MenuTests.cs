/*
 * Drives the main menu by gaze: Start and Resume without and with saved progress, the confirm
 * panel, and the device report. Progress writes a count of finished levels and saves it, and
 * SavedLevels reads the count back from the saved record. The tests check which cutscene or scene
 * opens, the fade, the sounds played and what the save holds afterwards.
 */
using System.Text.Json;
using UnityEngine;
using Xunit;
using M = MenuScene;

/// <summary>The main menu and its button sounds.</summary>
public class MenuTests : GameTest
{
	static void Progress(int levels) { DataSave.LoadData(); DataSave.SetLevelFinished(levels); DataSave.SaveData(); }
	static int SavedLevels() { DataSave.loaded = false; return DataSave.GetLevelFinished(); }

	[Fact]
	public void FirstPlay_StartPlaysTheIntro_AndClearsTheSave()
	{
		DataSave.LoadData();
		DataSave.AddMoney(40);
		M.Open();
		Assert.False(View.Seen(M.confirm));
		Assert.True(M.menu.ResumeOff.gameObject.activeSelf);
		M.LookAt("Resume", 1.5f);
		// Without progress, Resume shows its off state, does not fill and starts no fade.
		Assert.Equal(0, M.resume.image.fillAmount);
		Assert.Equal(0, M.fade.fadeValue);
		M.LookAt("Start", 1.2f);
		Assert.True(M.cutscene.isPlaying);
		Assert.Equal("CutsceneCamera", M.rig.transform.parent.name);
		Assert.Equal(Vector3.zero, M.rig.transform.localPosition);
		Assert.Contains("sound: button_in [ButtonIn]", Output);
		Assert.Contains("sound: button_play [ButtonPlay]", Output);
		Assert.Contains("sound: intro_theme [Menu]", Output);
		M.Run("fade out", 0.7f);
		Assert.False(View.Seen(M.start));
		DataSave.loaded = false;
		// Start clears the save, so the 40 nuts added above are gone.
		Assert.Equal(0, DataSave.GetMoney());
		// The menu stays open for the whole 10 s, and Level 1 opens within 1.5 s after that.
		Assert.False(Host.RunUntil(() => Host.CurrentScene != "menu", 10f));
		Assert.Equal("Level 1", LevelOpened(1.5f));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void WithProgress_StartAsksToConfirm_ResumeLoadsTheNextCutscene()
	{
		Progress(2);
		M.Open();
		Assert.False(M.menu.ResumeOff.gameObject.activeSelf);
		M.LookAt("Start", 1.6f);
		// With progress, Start opens a confirm panel instead of the intro; looking away closes it.
		Assert.True(View.Seen(M.confirm));
		Assert.False(M.cutscene.isPlaying);
		M.LookAway();
		Assert.False(View.Seen(M.confirm));
		M.LookAt("Resume", 1.2f);
		Assert.InRange(M.fade.fadeValue, 0.05f, 0.95f);
		// Resume after two finished levels loads Cutscene_03 within a second, without touching the
		// saved count.
		Assert.True(Host.RunUntil(() => Host.CurrentScene == "Cutscene_03", 1f));
		Assert.Equal(2, SavedLevels());
		Assert.Equal("Level 3", LevelOpened(8.1f));

		M.Open();
		M.LookAt("Start", 1.6f);
		// Confirming plays the intro and clears the saved level count to 0.
		M.LookAt("Confirm", 1.5f);
		Assert.True(M.cutscene.isPlaying);
		Assert.Equal(0, SavedLevels());
	}

	[Fact]
	public void DeviceReport_PostsTheDeviceJson()
	{
		M.Open();
		M.DeviceReport();
		string got = DeviceListener.received;
		Assert.Matches("^POST http://[^ ]+/auth/deviceinfo ", got);
		// The JSON starts after "data=", 5 characters, and its fields must match SystemInfo.
		var json = JsonDocument.Parse(got.Substring(got.IndexOf("data=") + 5)).RootElement;
		Assert.Equal(SystemInfo.deviceUniqueIdentifier, json.GetProperty("device_id").GetString());
		Assert.Equal("com.example.tunneldrill_SyranexStore", json.GetProperty("application_name").GetString());
		Assert.Equal(SystemInfo.systemMemorySize.ToString(), json.GetProperty("device_systemMemorySize").GetString());
	}
}
