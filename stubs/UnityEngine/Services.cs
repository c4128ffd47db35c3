// Stand-in for the Unity engine: Time, Random, Debug, Input, Application, PlayerPrefs, Screen,
// Cursor and layers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		/// <summary>
		/// Fixed at a sixtieth of a second unless the host sets it, unlike Unity, which measures it
		/// each frame.
		/// </summary>
		public static float deltaTime { get; internal set; } = 1f / 60f;
		public static float fixedDeltaTime { get; set; } = 1f / 60f;
		public static int frameCount { get; internal set; }
	}

	public static class Random
	{
		/// <summary>
		/// Seeded with 0, so every run gives the same numbers, unlike Unity, which seeds its
		/// generator differently at each start.
		/// </summary>
		static System.Random rng = new System.Random(0);
		public static void InitState(int seed) { rng = new System.Random(seed); }
		public static float value { get { return (float)rng.NextDouble(); } }
		/// <summary>Both ends may come out.</summary>
		public static float Range(float min, float max) { return min + (max - min) * (float)(rng.Next(0, (1 << 24) + 1) / (double)(1 << 24)); }
		/// <summary>The upper end never comes out.</summary>
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
	}

	public static class Debug
	{
		public static event Action<string> logged;
		public static void Log(object message) { Console.WriteLine(message); logged?.Invoke(message?.ToString()); }
		public static void LogError(object message) { Console.Error.WriteLine(message); logged?.Invoke(message?.ToString()); }
	}

	public enum KeyCode { None, Escape, Space, Return, LeftControl, RightControl, LeftShift, G, A, D, S, W, Mouse0, Mouse1 }

	/// <summary>What is held and the axis values come from the host or a test, one frame at a time.</summary>
	public static class Input
	{
		static HashSet<string> held = new HashSet<string>(), wasHeld = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static void SetButton(string name, bool down) { if (down) held.Add(name); else held.Remove(name); }
		public static void SetKey(KeyCode key, bool down) { SetButton("key:" + key, down); }
		public static void SetMouseButton(int button, bool down) { SetButton("mouse" + button, down); }
		public static void SetAxis(string name, float value) { axes[name] = value; }
		/// <summary>Lets go of everything and zeroes the axes.</summary>
		public static void Clear() { held.Clear(); axes.Clear(); }
		internal static void EndFrame() { wasHeld = new HashSet<string>(held); }
		internal static void Reset() { held.Clear(); wasHeld.Clear(); axes.Clear(); }

		/// <summary>
		/// An axis never set gives 0 here, unlike Unity, which throws ArgumentException for an axis
		/// missing from the Input Manager.
		/// </summary>
		public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0; }
		public static bool GetButtonDown(string name) { return held.Contains(name) && !wasHeld.Contains(name); }
		public static bool GetButtonUp(string name) { return !held.Contains(name) && wasHeld.Contains(name); }
		public static bool GetKey(KeyCode key) { return held.Contains("key:" + key); }
		public static bool GetKeyDown(KeyCode key) { return GetButtonDown("key:" + key); }
		public static bool GetMouseButtonDown(int b) { return GetButtonDown("mouse" + b); }
	}

	public static class Application
	{
		/// <summary>False only while Engine.DrawGizmos draws the scene view in edit mode.</summary>
		public static bool isPlaying { get; internal set; } = true;
		public static bool isEditor { get { return false; } }
		public static bool quitRequested { get; internal set; }
		public static string dataPath { get { return Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Directory.GetCurrentDirectory(); } }
		public static void Quit() { quitRequested = true; }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string FilePath { get { return Path.Combine(Application.dataPath, "playerprefs.json"); } }
		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
						values = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? values;
				}
				return values;
			}
		}
		internal static void Reset() { values = null; }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
		public static void Save() { File.WriteAllText(FilePath, System.Text.Json.JsonSerializer.Serialize(Values)); }
	}

	public static class Screen
	{
		public static bool fullScreen = true;
		public static int width = 1280, height = 720;
	}

	public enum CursorLockMode { None, Locked, Confined }
	public static class Cursor
	{
		public static CursorLockMode lockState = CursorLockMode.None;
	}

	public struct LayerMask
	{
		static readonly List<string> names = new List<string>();
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }

		static void Init()
		{
			if (names.Count > 0) return;
			names.AddRange(Enumerable.Repeat("", 32));
			names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
		}
		/// <summary>Built-in names keep their numbers; another name takes the next free one from 8.</summary>
		public static int NameToLayer(string layerName)
		{
			Init();
			int i = names.IndexOf(layerName);
			if (i >= 0) return i;
			// A name not yet known claims the next free layer from 8, unlike Unity, which returns
			// -1 for a layer name not set in the project.
			i = names.FindIndex(8, n => n == "");
			if (i < 0) return -1;
			names[i] = layerName;
			return i;
		}
		public static string LayerToName(int layer) { Init(); return layer >= 0 && layer < 32 ? names[layer] : ""; }
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
			return mask;
		}
	}
}
