// Stand-in for the game engine (written from the game's callers): simulated time, keyboard input,
// levels, logging, screen, saved preferences, layers, file reading and text assets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	// Fixed frames of 0.02 s; deltaTime is scaled by timeScale, realtimeSinceStartup is not.
	public static class Time
	{
		internal static double timeD, realD, dtD = 0.02;
		static float scale = 1;

		public static float timeScale { get { return scale; } set { scale = value < 0 ? 0 : value; } }
		public static float deltaTime { get { return (float)dtD; } }
		public static float time { get { return (float)timeD; } }
		public static float realtimeSinceStartup { get { return (float)realD; } }
		/// <summary>
		/// Fixed at 0.02 with no setter, unlike Unity, where fixedDeltaTime can be set.
		/// </summary>
		public static float fixedDeltaTime { get { return 0.02f; } }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

		internal static void EndFrame() { down.Clear(); up.Clear(); }

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetKey(string name) { return held.Contains(Key(name)); }
		public static bool GetKeyDown(string name) { return down.Contains(Key(name)); }
		public static bool GetKeyUp(string name) { return up.Contains(Key(name)); }

		// "Horizontal": -1, 0 or 1 from the left/right arrow keys (or A/D).
		public static float GetAxis(string axisName)
		{
			// Jumps straight to -1, 0 or 1, where Unity's default Horizontal axis eases in and out
			// over frames; an axis not set up is logged and gives 0 here, while Unity throws.
			if (axisName == "Horizontal") return Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A);
			Debug.LogError("Input axis " + axisName + " is not set up");
			return 0;
		}
		static float Axis(KeyCode a, KeyCode b) { return held.Contains(a) || held.Contains(b) ? 1 : 0; }

		// Key names: "space", "left", "right", "up", "down", "escape", "return", "tab", "backspace",
		// single letters and digits.
		static KeyCode Key(string name)
		{
			string n = (name ?? "").ToLowerInvariant();
			if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return KeyCode.A + (n[0] - 'a');
			if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
			switch (n)
			{
				case "space": return KeyCode.Space;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "escape": return KeyCode.Escape;
				case "return": case "enter": return KeyCode.Return;
				case "tab": return KeyCode.Tab;
				case "backspace": return KeyCode.Backspace;
			}
			// Unity throws an ArgumentException for an unknown key name; here it is only logged,
			// and the lookup goes on with KeyCode.None.
			Debug.LogError("Input Key named: " + name + " is unknown");
			return KeyCode.None;
		}
	}

	// Levels are the scenes registered with Host.RegisterScene; loads happen at once.
	public static class Application
	{
		public static string loadedLevelName { get { return Host.loadedLevel; } }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			// The level is loaded within this call and the operation comes back already done,
			// unlike Unity, which loads over later frames.
			Host.Load(name, false);
			return new AsyncOperation { isDone = true };
		}
		public static void LoadLevelAdditive(string name) { Host.Load(name, true); }
		public static bool CanStreamedLevelBeLoaded(string name) { return Host.scenes.ContainsKey(name); }
		public static float GetStreamProgressForLevel(string name) { return CanStreamedLevelBeLoaded(name) ? 1 : 0; }
		// A browser call: written to the log.
		public static void ExternalEval(string script) { Debug.Log("ExternalEval: " + script); }
	}

	// Standard output, looked up at each call.
	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1920x1080, unlike Unity, which reports the actual window size.
		/// </summary>
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
	}

	// Ints kept in a file of `key=value` lines; Save writes it.
	public static class PlayerPrefs
	{
		static string path;
		static Dictionary<string, int> cache;

		// Default: $FIELDGOAL_PREFS, else FieldGoal/prefs.txt in the local application data folder.
		// Setting it drops what was read.
		public static string FilePath
		{
			get
			{
				if (path == null)
				{
					string env = Environment.GetEnvironmentVariable("FIELDGOAL_PREFS");
					path = !string.IsNullOrEmpty(env) ? env
						: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FieldGoal", "prefs.txt");
				}
				return path;
			}
			set { path = value; cache = null; }
		}

		static Dictionary<string, int> Data
		{
			get
			{
				if (cache != null) return cache;
				cache = new Dictionary<string, int>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int eq = line.LastIndexOf('=');
						if (eq > 0 && int.TryParse(line.Substring(eq + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v))
							cache[line.Substring(0, eq)] = v;
					}
				return cache;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) { return Data.TryGetValue(key, out int v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { Data[key] = value; }
		public static bool HasKey(string key) { return Data.ContainsKey(key); }
		public static void Save()
		{
			string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
			Directory.CreateDirectory(dir);
			List<string> lines = new List<string>();
			foreach (var p in Data) lines.Add(p.Key + "=" + p.Value.ToString(CultureInfo.InvariantCulture));
			File.WriteAllLines(FilePath, lines);
		}
	}

	public struct LayerMask
	{
		static readonly Dictionary<string, int> layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
			{ "Targets", 8 }, { "balloon", 9 }, { "balloonPlayer", 10 }
		};
		public static int NameToLayer(string layerName) { return layers.TryGetValue(layerName, out int l) ? l : -1; }
	}

	// Reads file:// URLs only, at once.
	public sealed class WWW
	{
		public string text { get; private set; }
		public bool isDone { get; private set; }

		public WWW(string url)
		{
			text = "";
			isDone = true;
			if (url == null || !url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				Debug.LogError("WWW: only file:// URLs can be read here: " + url);
				return;
			}
			try { text = File.ReadAllText(new Uri(url).LocalPath); }
			catch (Exception ex) { Debug.LogError("WWW: " + ex.Message); }
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
	}
}
