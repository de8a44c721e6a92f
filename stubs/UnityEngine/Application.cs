// Stand-in for Unity's Application, Debug, PlayerPrefs, Input, Screen, SystemInfo, QualitySettings, Handheld, Random and Mathf (engine replacement; see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
	public enum RuntimePlatform { WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static partial class Application {
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		// The game is built for phones: Android unless a test or the start says otherwise.
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		/// <summary>
		/// isPlaying is fixed at true in this stub, while Unity gives false in the editor outside
		/// play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor; } }
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static int targetFrameRate { get; set; } = -1;

		// Outside the checkout: env AZI_DATA_PATH, else <temp>/azi-client.
		public static string persistentDataPath {
			get {
				string path = Environment.GetEnvironmentVariable("AZI_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "azi-client");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>
		/// OpenURL only logs the address in this stub, while Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		[ThreadStatic] private static bool raising;

		// As Unity, a message logged inside a handler reaches the console but not the handlers again.
		internal static void RaiseLog(string condition, string stackTrace, LogType type) {
			if (logMessageReceived == null || raising) return;
			raising = true;
			try { logMessageReceived(condition, stackTrace, type); } finally { raising = false; }
		}
	}

	public static partial class Debug {
		public static void Log(object message) { Write(message, LogType.Log); }
		public static void LogWarning(object message) { Write(message, LogType.Warning); }
		public static void LogError(object message) { Write(message, LogType.Error); }

		public static void LogException(Exception exception) {
			Console.WriteLine(exception);
			Application.RaiseLog(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty, LogType.Exception);
		}

		private static void Write(object message, LogType type) {
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
			Application.RaiseLog(text, string.Empty, type);
		}
	}

	// Kept in <persistentDataPath>/playerprefs.json, read on first use and written by Save and every Set.
	public static partial class PlayerPrefs {
		private static Dictionary<string, object> values;

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		private static Dictionary<string, object> Values {
			get {
				if (values == null) Reload();
				return values;
			}
		}

		// Reads the file again (for tests that point AZI_DATA_PATH elsewhere).
		public static void Reload() {
			values = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return;
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath))) {
				foreach (JsonProperty p in doc.RootElement.EnumerateObject()) {
					if (p.Value.ValueKind == JsonValueKind.String) values[p.Name] = p.Value.GetString();
					else if (p.Value.TryGetInt32(out int i)) values[p.Name] = i;
				}
			}
		}

		public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; Save(); }
		public static void SetInt(string key, int value) { Values[key] = value; Save(); }
		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void Save() {
			using (MemoryStream ms = new MemoryStream()) {
				using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true })) {
					w.WriteStartObject();
					foreach (KeyValuePair<string, object> p in Values) {
						if (p.Value is string s) w.WriteString(p.Key, s);
						else w.WriteNumber(p.Key, (int)p.Value);
					}
					w.WriteEndObject();
				}
				File.WriteAllBytes(FilePath, ms.ToArray());
			}
		}
	}

	public enum KeyCode { None = 0, Return = 13, Escape = 27, F = 102, K = 107, R = 114 }

	public static partial class Input {
		private static readonly HashSet<KeyCode> queued = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> thisFrame = new HashSet<KeyCode>();

		// Test hook: the key is pressed and released during the next frame only.
		public static void PressKey(KeyCode key) { queued.Add(key); }

		public static bool GetKeyDown(KeyCode key) { return thisFrame.Contains(key); }
		/// <summary>
		/// GetKeyUp reports a key in the same frame as GetKeyDown in this stub, while in Unity a
		/// held key reports up only on the frame it is released.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return thisFrame.Contains(key); }

		internal static void BeginFrame() {
			thisFrame.Clear();
			thisFrame.UnionWith(queued);
			queued.Clear();
		}

		internal static void Clear() {
			queued.Clear();
			thisFrame.Clear();
		}
	}

	public static partial class Screen {
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
		public static int sleepTimeout { get; set; } = -2;
	}

	public static partial class SystemInfo {
		public static int systemMemorySize { get; set; } = 4096;
		public static int graphicsMemorySize { get; set; } = 1024;
		public static string deviceModel { get; set; } = "Stand-in device";
		// Stable per machine and user, as a phone's id is per device.
		public static string deviceUniqueIdentifier { get; set; } = Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
	}

	public static partial class QualitySettings {
		private static int level = 2;
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { level = index; }
	}

	public static partial class Handheld {
		/// <summary>
		/// Vibrate only logs in this stub, while Unity vibrates the phone.
		/// </summary>
		public static void Vibrate() { Debug.Log("Handheld.Vibrate"); }
	}

	public static partial class Random {
		private static System.Random rng = new System.Random();
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
		/// <summary>
		/// NextDouble never reaches 1, so the float Range here never returns max, while Unity's
		/// float Range includes max.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
	}

	public static partial class Mathf {
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int v) { return Math.Abs(v); }
		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
		public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
		public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
	}
}
