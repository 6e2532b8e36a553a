// Stand-in for the Unity engine: PlayerPrefs, Debug, SystemInfo, WWW, WWWForm (and the Events and Networking namespaces), written from the game's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	// A key -> string store in a file (key TAB value per line, escaped); written on every change.
	public static class PlayerPrefs
	{
		static string path;
		static Dictionary<string, string> prefs;

		public static string FilePath
		{
			get => path ??= Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") is string p && p != "" ? p : Path.Combine(Path.GetTempPath(), "game-playerprefs.txt");
			set { path = value; prefs = null; }
		}

		static Dictionary<string, string> Prefs
		{
			get
			{
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (var line in File.ReadAllLines(FilePath))
					{
						int t = line.IndexOf('\t');
						if (t > 0) prefs[Unescape(line.Substring(0, t))] = Unescape(line.Substring(t + 1));
					}
				return prefs;
			}
		}

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Unescape(string s)
		{
			var b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}

		public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) ? v : defaultValue;
		public static void SetString(string key, string value) { Prefs[key] = value ?? ""; Save(); }
		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
		public static void Save()
		{
			var dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
			Directory.CreateDirectory(dir);
			File.WriteAllLines(FilePath, Prefs.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value)));
		}
	}

	// Lines go to Host.Log.
	public static class Debug
	{
		static void Out(string s) => Host.Log?.Invoke(s);
		public static void Log(object message) => Out(message?.ToString() ?? "Null");
		/// <summary>
		/// Adds an "Error: " prefix and goes to the same sink as Log, unlike Unity, which keeps the
		/// text as given and marks the entry as an error.
		/// </summary>
		public static void LogError(object message) => Out("Error: " + (message?.ToString() ?? "Null"));
	}

	// Answers from this machine; there is no graphics device, sensor or phone.
	public static class SystemInfo
	{
		/// <summary>
		/// Hashed from the machine name alone, unlike Unity, which takes a platform-specific device
		/// identifier.
		/// </summary>
		public static string deviceUniqueIdentifier =>
			Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
		public static string deviceModel
		{
			get
			{
				const string dmi = "/sys/devices/virtual/dmi/id/product_name";
				try { if (File.Exists(dmi)) return File.ReadAllText(dmi).Trim(); } catch (Exception) { }
				return RuntimeInformation.OSArchitecture + " PC";
			}
		}
		public static string operatingSystem => RuntimeInformation.OSDescription;
		public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
		/// <summary>
		/// A fixed 0 here, unlike Unity, which reports the graphics device's memory in megabytes.
		/// </summary>
		public static int graphicsMemorySize => 0;
		/// <summary>
		/// A fixed 0 here, unlike Unity, which reports the largest texture size the graphics device
		/// supports.
		/// </summary>
		public static int maxTextureSize => 0;
		public static bool supportsAccelerometer => false;
		public static bool supportsGyroscope => false;
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value))));
	}

	// A real HTTP request (HttpClient honours HTTP_PROXY), started at construction; yield it to wait.
	public class WWW : CustomYieldInstruction
	{
		static readonly HttpClient client = new HttpClient();
		volatile bool done;
		public string url { get; }
		public string error { get; private set; }
		public byte[] bytes { get; private set; } = new byte[0];
		public string text => Encoding.UTF8.GetString(bytes);
		public bool isDone => done;
		public override bool keepWaiting => !done;

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) req.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (var h in headers)
					if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value)) req.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
			Send(req);
		}

		async void Send(HttpRequestMessage req)
		{
			try
			{
				using var res = await client.SendAsync(req);
				bytes = await res.Content.ReadAsByteArrayAsync();
				if (!res.IsSuccessStatusCode) error = (int)res.StatusCode + " " + res.ReasonPhrase;
			}
			catch (Exception e) { error = e.Message; }
			done = true;
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
}

namespace UnityEngine.Networking
{
	// Imported by the game without use; the namespace only has to exist.
	internal class NetworkingPlaceholder { }
}
