// Stand-in for the Unity engine: the frame loop that the host and the tests drive.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
		internal static readonly List<Behaviour> pendingStart = new List<Behaviour>();
		internal static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static bool buildingAsset;

		/// <summary>One frame of 1/60 s: Starts, physics, Update, coroutines, LateUpdate, destroys, a scene load.</summary>
		public static void Frame()
		{
			Time.frameCount++;
			Time.time += Time.deltaTime;
			RunStarts();
			Physics.Step(Time.deltaTime);
			Send("Update");
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				if (Time.time >= co.resumeAt) co.Step();
			}
			coroutines.RemoveAll(c => c.done);
			Send("LateUpdate");
			EndOfFrame();
			SceneManager.LoadPending();
			Input.EndFrame();
		}

		static void RunStarts()
		{
			while (pendingStart.Count > 0)
			{
				Behaviour[] starting = pendingStart.ToArray();
				pendingStart.Clear();
				foreach (Behaviour b in starting)
				{
					if (b.started || b.destroyed || !b.isActiveAndEnabled) continue;
					b.started = true;
					Lifecycle.Send(b, "Start");
				}
			}
		}

		static void Send(string message)
		{
			foreach (GameObject go in sceneObjects.ToArray())
				foreach (Component c in go.components.ToArray())
					if (c is Behaviour b && b.started && b.enabled && !b.destroyed && go.activeInHierarchy && !go.destroyed)
						Lifecycle.Send(b, message);
		}

		internal static void EndOfFrame()
		{
			foreach (var entry in pendingDestroy.Where(e => e.Value <= Time.time + 1e-6f).ToList())
			{
				pendingDestroy.Remove(entry);
				Object.DestroyImmediate(entry.Key);
			}
		}

		/// <summary>Empties the world and the stand-in's own state.</summary>
		public static void Reset()
		{
			foreach (GameObject go in sceneObjects.ToArray()) go.DestroyNow();
			sceneObjects.Clear(); pendingStart.Clear(); pendingDestroy.Clear(); coroutines.Clear();
			Time.time = 0; Time.frameCount = 0;
			Input.Reset(); PlayerPrefs.Reset(); Physics.Reset(); Gizmos.Clear(); SceneManager.Reset(); Resources.Reset();
			Application.quitRequested = false;
			Random.InitState(0);
			Screen.fullScreen = true; Cursor.lockState = CursorLockMode.None;
		}

		/// <summary>What the editor's scene view does: OnDrawGizmos and OnDrawGizmosSelected to every script;
		/// in edit mode Application.isPlaying is false meanwhile.</summary>
		public static void DrawGizmos(bool editMode = false)
		{
			Application.isPlaying = !editMode;
			try
			{
				foreach (GameObject go in sceneObjects.ToArray())
					foreach (Component c in go.components.ToArray())
						if (c is Behaviour b && !b.destroyed)
						{
							Lifecycle.Send(b, "OnDrawGizmos");
							// Every script receives OnDrawGizmosSelected here, whereas Unity sends
							// it only to selected objects.
							Lifecycle.Send(b, "OnDrawGizmosSelected");
						}
			}
			finally { Application.isPlaying = true; }
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }
	public struct Scene
	{
		public string name { get; internal set; }
		public bool IsValid() { return name != null; }
	}

	public static class SceneManager
	{
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static string pending;
		static Scene active = new Scene { name = "" };
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		/// <summary>The host registers what each scene holds.</summary>
		public static void Register(string name, Action build) { builders[name] = build; }
		public static Scene GetActiveScene() { return active; }
		public static void LoadScene(string sceneName) { pending = sceneName; }
		/// <summary>
		/// The index counts Register calls in order rather than Unity's build settings, and an
		/// index past the end loads the empty name.
		/// </summary>
		public static void LoadScene(int buildIndex) { pending = builders.Keys.ElementAtOrDefault(buildIndex) ?? ""; }

		internal static void LoadPending()
		{
			if (pending == null) return;
			string name = pending;
			pending = null;
			foreach (GameObject go in Engine.sceneObjects.ToArray())
				if (go.transform.parent == null && !go.keepOnLoad) go.DestroyNow();
			active = new Scene { name = name };
			// An unregistered name still clears the scene and leaves it empty, unlike Unity, which
			// logs an error and keeps the current scene.
			if (builders.TryGetValue(name, out Action build)) build();
			sceneLoaded?.Invoke(active, LoadSceneMode.Single);
		}

		internal static void Reset() { pending = null; sceneLoaded = null; builders.Clear(); active = new Scene { name = "" }; }
	}
}
