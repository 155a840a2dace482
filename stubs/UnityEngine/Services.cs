// Stand-in for Unity's static services: Time, Input, Screen, Application, PlayerPrefs, Resources,
// Debug, QualitySettings, and the yield instruction WaitForSeconds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>
		/// A plain settable field in this stub; in Unity, deltaTime is a read-only property that
		/// the engine updates each frame.
		/// </summary>
		public static float deltaTime;
		public static float time;
		public static float timeScale = 1;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public enum KeyCode { Escape }
	public enum TouchPhase { Began, Stationary, Ended }

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	// Keys and touches come from the host: a key pressed is down in the next frame; a touch is
	// given in screen pixels from the bottom left, as Unity gives it.
	public static class Input
	{
		static readonly List<KeyCode> pressed = new List<KeyCode>();
		static readonly List<KeyCode> down = new List<KeyCode>();
		public static Touch[] touches = new Touch[0];

		public static void PressKey(KeyCode key) { pressed.Add(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

		internal static void NextFrame()
		{
			down.Clear();
			down.AddRange(pressed);
			pressed.Clear();
		}

		internal static void Clear() { pressed.Clear(); down.Clear(); touches = new Touch[0]; }
	}

	public static class Screen
	{
		public static int width { get; internal set; }
		public static int height { get; internal set; }
	}

	public static class Application
	{
		public static int loadedLevel { get; internal set; }
		public static void LoadLevel(int index) { Host.RequestScene(index); }
		public static void Quit() { PlayerPrefs.Save(); Host.QuitRequested = true; }
	}

	public static class QualitySettings
	{
		/// <summary>
		/// In this stub the value is only stored, while in Unity setting it changes how many lights
		/// are rendered per pixel.
		/// </summary>
		public static int pixelLightCount;
	}

	public static class Debug
	{
		public static void Log(object message) { Host.Log(Convert.ToString(message, CultureInfo.InvariantCulture)); }
		public static void LogError(object message) { Host.Log("Error: " + message); }
	}

	// The TextAssets are the files of Resources/ beside the built game (src/Assets/Resources).
	public static class Resources
	{
		public static Object Load(string path, Type systemTypeInstance)
		{
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
			// Only TextAsset loads in this stub and any other type gives null, unlike Unity, which
			// loads any asset type from a Resources folder.
			if (systemTypeInstance != typeof(TextAsset) || !Directory.Exists(folder)) return null;
			foreach (string file in Directory.GetFiles(folder, path + ".*"))
			{
				return new TextAsset { name = path, text = File.ReadAllText(file) };
			}
			return null;
		}
	}

	// Kept in a file that the host names: one "key<TAB>type<TAB>value" a line.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static string file;

		internal static void Open(string path)
		{
			file = path;
			values.Clear();
			if (path == null || !File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path))
			{
				string[] parts = line.Split('\t');
				if (parts.Length == 3) values[parts[0]] = parts[1] == "int" ? (object)int.Parse(parts[2], CultureInfo.InvariantCulture) : parts[2];
			}
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void SetString(string key, string value) { values[key] = value; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static string GetString(string key) { object v; return values.TryGetValue(key, out v) && v is string ? (string)v : ""; }
		public static int GetInt(string key) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : 0; }

		public static void Save()
		{
			if (file == null) return;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> kv in values)
			{
				lines.Add(kv.Key + "\t" + (kv.Value is int ? "int" : "string") + "\t" + Convert.ToString(kv.Value, CultureInfo.InvariantCulture));
			}
			File.WriteAllLines(file, lines);
		}
	}
}
