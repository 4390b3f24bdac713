// Stand-in for the Unity engine's static services (Time, Input, Screen, Application, Debug, PlayerPrefs, Resources, AssetBundle, Physics) and their enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine {
	// Stepped by EngineHost: time and deltaTime are scaled by timeScale, realtimeSinceStartup is not.
	public static class Time {
		internal static double now, real;

		public static float deltaTime { get; internal set; }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float time { get { return (float)now; } }
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup { get { return (float)real; } }
	}

	public enum KeyCode {
		Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		C = 99, E = 101, R = 114, T = 116,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		Joystick1Button6 = 356, Joystick1Button7 = 357
	}

	// A key pressed by the host is down during the next frame only.
	public static class Input {
		internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key) {
			return down.Contains(key);
		}
		public static bool anyKeyDown { get { return down.Count > 0; } }
		// No key is down for the rest of the frame.
		public static void ResetInputAxes() {
			down.Clear();
		}
	}

	// No window: the host sets the screen size (EngineHost.SetScreenSize; 1280 x 720 by default).
	public static class Screen {
		public static int width { get; internal set; } = 1280;
		public static int height { get; internal set; } = 720;
		public static int sleepTimeout { get; set; } = -2;   // Unity's SleepTimeout.SystemSetting
	}

	public sealed class SleepTimeout {
		public const int NeverSleep = -1;
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

	public static class Application {
		// The setting PERSISTENT_DATA_PATH, read each time; otherwise "persistent" under the current directory. Created if missing.
		public static string persistentDataPath {
			get {
				string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
				p = Path.TrimEndingDirectorySeparator(Path.GetFullPath(p));
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static string streamingAssetsPath { get { return Path.Combine(Path.GetDirectoryName(persistentDataPath), "StreamingAssets"); } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static RuntimePlatform platform { get { return EngineHost.Platform; } }

		// Only recorded; the host decides what quitting means (EngineHost.Quit).
		public static void Quit() {
			EngineHost.QuitRequested = true;
		}
		public static void OpenURL(string url) {
			EngineHost.OpenedUrls.Add(url);
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message is null ? "Null" : message.ToString());
		}
		public static bool isDebugBuild { get { return false; } }   // a release player
	}

	// Kept in persistentDataPath/PlayerPrefs.txt, one "kind<TAB>key<TAB>value" line per key (kind i or s; key and value URI-escaped).
	public static class PlayerPrefs {
		static Dictionary<string, object> prefs;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Prefs {
			get {
				string f = FilePath;
				if (prefs != null && f == loadedFrom) return prefs;
				prefs = new Dictionary<string, object>();
				loadedFrom = f;
				if (File.Exists(f)) {
					foreach (var line in File.ReadAllLines(f)) {
						var p = line.Split('\t');
						if (p.Length != 3) continue;
						string key = Uri.UnescapeDataString(p[1]), value = Uri.UnescapeDataString(p[2]);
						if (p[0] == "i" && int.TryParse(value, out int v)) prefs[key] = v;
						else if (p[0] == "s") prefs[key] = value;
					}
				}
				return prefs;
			}
		}

		public static int GetInt(string key, int defaultValue) {
			return Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		}
		public static void SetInt(string key, int value) {
			Prefs[key] = value;
		}
		public static string GetString(string key, string defaultValue) {
			return Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		}
		public static void SetString(string key, string value) {
			Prefs[key] = value;
		}
		public static void DeleteAll() {
			Prefs.Clear();
		}

		public static void Save() {
			var b = new StringBuilder();
			foreach (var kv in Prefs) b.Append(kv.Value is int ? "i\t" : "s\t").Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString("" + kv.Value)).Append('\n');
			File.WriteAllText(loadedFrom, b.ToString());
		}

		internal static void Forget() {
			prefs = null;
		}
	}

	public static class Resources {
		public static AsyncOperation UnloadUnusedAssets() {
			return new AsyncOperation { isDone = true };
		}
	}

	// A bundle is only its file here: the scenes it holds are the builders the host registered.
	public class AssetBundle : Object {
		AssetBundle() {
		}

		public static AssetBundle LoadFromFile(string path) {
			return File.Exists(path) ? new AssetBundle { name = Path.GetFileNameWithoutExtension(path) } : null;
		}

		public void Unload(bool unloadAllLoadedObjects) {
			destroyed = true;
		}
	}

	public static class Physics {
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
	}
}
