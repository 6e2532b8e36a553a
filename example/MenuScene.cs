using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main menu ("menu"): StartMenuUI with its gaze buttons, the intro Cutscene, Fade, MusicByType,
/// EyeSizeController, LoakAtCamera and SendDeviceIDScript. `first` plays the intro, whose end opens level
/// 1; `progress` shows Confirm, hides it, resumes into "Cutscene_0N", which opens level N, and finally
/// starts anew.
/// </summary>
public static class MenuScene
{
	public static StartMenuUI menu;
	public static Gaze gaze;
	public static GameObject rig, eyeCursor;
	public static SimpleMarkerForUIImage start, resume, confirm;
	public static Fade fade;
	public static Cutscene cutscene;
	public static EyeSizeController eyeSize;
	public static LoakAtCamera logo;
	public static SendDeviceIDScript device;

	public static void Build()
	{
		DeviceListener.Ensure();
		rig = Kit.Obj("CameraRig");
		gaze = new Gaze(rig.transform, Vector3.zero);
		eyeCursor = Kit.Visual("EyeCursor", gaze.head.transform);
		eyeCursor.SetActive(false);
		var board = Kit.Obj("Board", null, new Vector3(0, 0, 3.3f));
		board.tag = "ChangeEye";
		board.Add<BoxCollider>(c => c.size = new Vector3(4, 3, 0.1f));
		var ui = Kit.Obj("UIPanel", null, new Vector3(0, 0, 3));
		start = View.Marker<SimpleMarkerForUIImage>(ui.transform, "Start", new Vector3(0, -0.5f, 0));
		confirm = View.Marker<SimpleMarkerForUIImage>(ui.transform, "Confirm", new Vector3(0, 0.1f, 0));
		resume = View.Marker<SimpleMarkerForUIImage>(ui.transform, "Resume", new Vector3(0, -1.1f, 0));
		var resumeOff = Kit.Image(resume.transform, "ResumeOff", "resume_greyed");
		logo = Kit.Text(ui.transform, "Logo", "TUNNEL DRILL").gameObject.Add<LoakAtCamera>();
		logo.transform.localPosition = new Vector3(0, 1.1f, 0);
		fade = Kit.Obj("Fade").Add<Fade>();
		cutscene = Kit.Intro("IntroCutscene", null, new Vector3(0, 4, -8), 12, 0);
		var cutCam = Kit.Obj("CutsceneCamera", cutscene.transform);
		View.Music(null);
		menu = Kit.Obj("Menu").Add<StartMenuUI>(m =>
		{
			m.SMarkerStart = start; m.SMarkerResume = resume; m.SMarkerConfirm = confirm; m.ResumeOff = resumeOff.transform;
			m.cutscene = cutscene; m.camTransform = rig.transform; m.cutSceneCamera = cutCam.transform; m.UIPanel = ui.transform;
			m.fade = fade; m.audio = Kit.Audio(m.gameObject, "intro_theme", 60);
			// Start's box grows over Confirm, so the gaze can move up to Confirm without leaving Start.
			m.newColliderCenter = new Vector3(0, 0.3f, 0); m.newColliderSize = new Vector3(1.2f, 1f, 0.1f);
		});
		eyeSize = rig.Add<EyeSizeController>(e =>
		{
			e.Eye = eyeCursor.transform; e.camera = gaze.head.transform; e.eyeMaterial = eyeCursor.GetComponent<MeshRenderer>().material;
		});
		device = Kit.Obj("DeviceReport").Add<SendDeviceIDScript>(d => d.bundleName = "com.example.tunneldrill");
	}

	public static void Play(string[] args)
	{
		bool progress = args.Length > 0 && args[0] == "progress";
		UseSave(progress);
		Open();
		DeviceReport();
		if (!progress)
		{
			LookAt("Start", 0.6f);
			Run("still looking", 1f);
			Run("intro", 3f);
			View.IntoLevel("intro over", 10f);
			View.UseRealSave();
			return;
		}
		LookAt("Start", 1.6f);
		LookAway();
		LookAt("Resume", 1.2f);
		Host.RunUntil(() => Host.CurrentScene != "menu", 2f);
		View.IntoLevel("level intro over", 9f);
		Open();
		LookAt("Start", 1.6f);
		LookAt("Confirm", 1.5f);
		Run("intro", 3f);
	}

	/// <summary>
	/// first: an empty save (a save with progress is set aside: the run uses an empty scratch file and
	/// leaves it untouched). progress: a save with finished levels, written with DataSave's own calls.
	/// </summary>
	public static void UseSave(bool progress)
	{
		DataSave.loaded = false;
		if (!progress && !DataSave.isFirstPlay())
		{
			View.UseScratchSave();
			Kit.Say("the save has progress; first play runs on an empty scratch save and leaves it alone");
		}
		if (progress && DataSave.isFirstPlay())
		{
			DataSave.SetLevelFinished(2);
			DataSave.SaveData();
			Kit.Say("save written: DataSave.SetLevelFinished(2), DataSave.SaveData()");
		}
		Kit.Say(View.Save());
	}

	public static void Open()
	{
		DeviceListener.received = null;
		Host.LoadScene("menu");
		Run("menu open", 0.5f);
		Run("fade cleared", 1.7f);
	}

	/// <summary>Runs frames (real time passes too) until the local listener got the device report.</summary>
	public static void DeviceReport()
	{
		var until = DateTime.UtcNow.AddSeconds(5);
		while (DeviceListener.received == null && DateTime.UtcNow < until) { Host.Frame(); Thread.Sleep(5); }
		Kit.Say("device report: " + (DeviceListener.received ?? "nothing arrived"));
	}

	public static void LookAt(string marker, float seconds)
	{
		gaze.Look(GameObject.Find(marker).transform);
		Run("look at " + marker, seconds);
	}

	public static void LookAway()
	{
		gaze.LookAlong(Vector3.down);
		Run("look away", 0.6f);
	}

	public static void Run(string step, float seconds)
	{
		Host.Run(seconds);
		Show(step);
	}

	public static void Show(string step)
	{
		if (Host.CurrentScene != "menu" || !menu) { View.Elsewhere(step); return; }
		string resumeState = !View.Seen(resume) ? "hidden" : menu.ResumeOff.gameObject.activeSelf ? "greyed" : "shown";
		Kit.Say(step + ": Start " + View.On(start) + " " + View.Fill(start) + ", Resume " + resumeState + " " + View.Fill(resume)
			+ ", Confirm " + View.On(confirm) + " " + View.Fill(confirm) + "; logo " + View.On(logo) + " turned " + logo.transform.eulerAngles.x.ToString("0") + "°/" + logo.transform.eulerAngles.y.ToString("0") + "°"
			+ "; eye cursor " + (eyeCursor.activeSelf ? "at " + eyeCursor.transform.localPosition.z.ToString("0.00") + " m" : "hidden")
			+ "; fade " + fade.fadeValue.ToString("0.00") + "; cutscene " + (cutscene.isPlaying ? "playing" : "stopped")
			+ "; camera under " + (rig.transform.parent ? rig.transform.parent.name : "(root)") + "; " + View.Save());
	}
}

/// <summary>What a player would see, read back from the scene objects, and the parts the example's scenes share.</summary>
public static class View
{
	/// <summary>Shown when active and not faded out: some graphic in it (or none at all) has alpha over a half.</summary>
	public static bool Seen(Component c)
	{
		if (!c || !c.gameObject.activeInHierarchy) return false;
		var g = c.GetComponentsInChildren<MaskableGraphic>();
		return g.Length == 0 || g.Any(x => x.color.a > 0.5f);
	}
	public static string On(Component c) { return Seen(c) ? "shown" : "hidden"; }

	/// <summary>Runs until a cutscene's end has opened a level, then shows the level's label.</summary>
	public static void IntoLevel(string step, float maxSeconds)
	{
		Host.RunUntil(() => Host.CurrentScene == "game", maxSeconds);
		Host.Run(0.5f);
		Elsewhere(step);
	}

	/// <summary>A step's line while another scene is loaded: its name and, in a level, the level's label.</summary>
	public static void Elsewhere(string step)
	{
		var flow = MainFlowController.currentFlowController;
		Kit.Say(step + ": scene " + Host.CurrentScene + (Host.CurrentScene == "game" && flow ? ", " + flow.testText.text : ""));
	}

	public static string Fill(Marker m)
	{
		if (m is SimpleMarkerForUIImage u && u.image) return "[" + u.image.fillAmount.ToString("0.00") + "]";
		var s = m ? m.GetComponentInChildren<ScrollImageSimple>() : null;
		return s ? "[" + s.range.ToString("0.00") + ", " + s.GetComponent<MeshFilter>().mesh.triangles.Length / 3 + " tris]" : "";
	}

	public static string Save()
	{
		return "save: levels " + DataSave.GetLevelFinished() + ", nuts " + DataSave.GetMoney() + ", upgrades " + string.Join("/", DataSave.data.upgrades);
	}

	/// <summary>A gaze button: a trigger box, frame, label, and the fill image its marker fills.</summary>
	public static T Marker<T>(Transform parent, string name, Vector3 at, Vector3 size = default(Vector3)) where T : SimpleMarkerForUIImage
	{
		var go = Kit.Obj(name, parent, at);
		go.Add<BoxCollider>(c => { c.isTrigger = true; c.size = size == default(Vector3) ? new Vector3(1.2f, 0.4f, 0.1f) : size; });
		Kit.Image(go.transform, "Frame", "button");
		Kit.Text(go.transform, "Label", name);
		var fill = Kit.Image(go.transform, "Fill", "button_fill");
		fill.fillAmount = 0;
		return go.Add<T>(m => m.image = fill);
	}

	/// <summary>The button sounds that the markers ask MusicByType for.</summary>
	public static MusicByType Music(Transform parent)
	{
		var go = Kit.Obj("Sounds", parent);
		return go.Add<MusicByType>(m => m.musicElements = new List<MusicByType.MusicElement>
		{
			new MusicByType.MusicElement { type = MusicByType.musicTypes.buttonIn, audio = Kit.Audio(Kit.Obj("ButtonIn", go.transform), "button_in", 0.2f) },
			new MusicByType.MusicElement { type = MusicByType.musicTypes.buttonPlay, audio = Kit.Audio(Kit.Obj("ButtonPlay", go.transform), "button_play", 0.3f) },
		});
	}

	static string realPrefs, scratch;
	/// <summary>Puts PlayerPrefs on an empty scratch file (the user's save stays as it is) and reads it as a new start would.</summary>
	public static void UseScratchSave()
	{
		if (realPrefs == null) realPrefs = PlayerPrefs.FilePath;
		scratch = Path.Combine(Path.GetTempPath(), "example-scratch-save-" + Environment.ProcessId + ".txt");
		File.Delete(scratch);
		PlayerPrefs.FilePath = scratch;
		DataSave.loaded = false;
		DataSave.LoadData();
	}
	/// <summary>Back to the user's save after UseScratchSave; the scratch file is removed.</summary>
	public static void UseRealSave()
	{
		if (realPrefs == null) return;
		PlayerPrefs.FilePath = realPrefs;
		realPrefs = null;
		File.Delete(scratch);
		DataSave.loaded = false;
		DataSave.LoadData();
	}
}

/// <summary>
/// SendDeviceIDScript posts to a fixed internet address. The example points the WWW stand-in's HTTP
/// client at this tiny listener on 127.0.0.1 as its proxy, so the report arrives here and never leaves
/// the machine; the listener answers 200 OK and keeps the request for the printout.
/// </summary>
public static class DeviceListener
{
	public static volatile string received;
	static TcpListener listener;

	public static void Ensure()
	{
		if (listener != null) return;
		listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
		new Thread(Serve) { IsBackground = true }.Start();
	}

	static void Serve()
	{
		while (true)
		{
			try
			{
				using var client = listener.AcceptTcpClient();
				var stream = client.GetStream();
				var data = new List<byte>();
				var buf = new byte[4096];
				int head = -1, length = 0;
				while (head < 0 || data.Count < head + length)
				{
					int n = stream.Read(buf, 0, buf.Length);
					if (n <= 0) break;
					data.AddRange(buf.Take(n));
					string s = Encoding.UTF8.GetString(data.ToArray());
					if (head < 0 && (head = s.IndexOf("\r\n\r\n")) >= 0)
					{
						head += 4;
						var cl = s.Substring(0, head).Split("\r\n").FirstOrDefault(l => l.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase));
						length = cl == null ? 0 : int.Parse(cl.Substring(15).Trim());
					}
				}
				string text = Encoding.UTF8.GetString(data.ToArray());
				var ok = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nOK");
				stream.Write(ok, 0, ok.Length);
				received = text.Split("\r\n")[0] + " " + WebUtility.UrlDecode(head >= 0 ? text.Substring(head) : "");
			}
			catch (Exception e) { received = "listener error: " + e.Message; }
		}
	}
}
