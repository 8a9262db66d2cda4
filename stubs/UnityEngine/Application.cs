// Stand-in for the Unity engine: Application (scene loading), AsyncOperation, Resources,
// PlayerPrefs kept in a file, Input, Screen and SystemInfo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public partial class AsyncOperation : YieldInstruction
	{
		internal bool started;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}

	public static partial class Application
	{
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; }
		public static int levelCount { get { return Host.scenes.Count; } }
		public static bool isPlaying { get { return true; } }
		public static ThreadPriority backgroundLoadingPriority = ThreadPriority.Normal;

		static int Index(string name)
		{
			int i = Host.scenes.FindIndex(s => s.Key == name);
			if (i < 0) Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
			return i;
		}
		static AsyncOperation Request(int index, bool additive, bool async)
		{
			if (index < 0 || index >= Host.scenes.Count) return null;
			if (additive && Host.additive && Host.pendingLevel >= 0) { Host.moreAdditive.Add(index); return null; }
			Host.moreAdditive.Clear();
			Host.pendingLevel = index;
			Host.additive = additive;
			Host.pendingOp = async ? new AsyncOperation() : null;
			return Host.pendingOp;
		}
		public static void LoadLevel(string name) { Request(Index(name), false, false); }
		public static void LoadLevel(int index) { Request(index, false, false); }
		public static void LoadLevelAdditive(string name) { Request(Index(name), true, false); }
		public static void LoadLevelAdditive(int index) { Request(index, true, false); }
		public static AsyncOperation LoadLevelAsync(string name) { return Request(Index(name), false, true); }
		public static AsyncOperation LoadLevelAsync(int index) { return Request(index, false, true); }
	}

	public static partial class Resources
	{
		/// <summary>The prefab registered under the path; where none is, a blank placeholder object
		/// named after the path's last part (missing art).</summary>
		public static Object Load(string path)
		{
			GameObject go;
			// A path with no registered prefab gives a blank placeholder object in this stub,
			// unlike Unity, where Resources.Load returns null for a path it cannot find.
			if (!Host.prefabs.TryGetValue(path, out go)) go = Host.Prefab(path);
			return go;
		}
		/// <summary>
		/// The returned operation is already done with progress 1 and frees nothing, unlike Unity,
		/// where unloading runs over later frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
	}

	public static partial class PlayerPrefs
	{
		/// <summary>The file the preferences live in (the host may point it elsewhere).</summary>
		public static string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.prefs");
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { string v; int r; return values.TryGetValue(key, out v) && int.TryParse(v, out r) ? r : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value.ToString(); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return values.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetString(string key, string value) { values[key] = value ?? ""; }
		public static bool HasKey(string key) { return values.ContainsKey(key); }

		public static void Save()
		{
			File.WriteAllLines(path, values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)));
		}
		internal static void Reload()
		{
			values.Clear();
			if (!File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path))
			{
				int tab = line.IndexOf('\t');
				if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		static string Unescape(string s)
		{
			System.Text.StringBuilder b = new System.Text.StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length) { i++; b.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i]); }
				else b.Append(s[i]);
			}
			return b.ToString();
		}
	}

	public static partial class Input
	{
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
	}

	public static partial class Host
	{
		/// <summary>Sets an input axis, as a player's stick or keys would.</summary>
		public static void SetAxis(string axisName, float value) { Input.axes[axisName] = value; }
	}

	public static partial class Screen
	{
		/// <summary>
		/// Width and height here are fixed, assignable fields, unlike Unity, where Screen.width and
		/// Screen.height are read-only and report the real display.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
	}

	public static partial class SystemInfo
	{
		/// <summary>
		/// Every run and every machine gets this same fixed identifier, unlike Unity, which reports
		/// an identifier for the actual device.
		/// </summary>
		public static string deviceUniqueIdentifier = "stand-in-device-0001";
	}
}
