// Stand-in for the Unity engine: rendering, animation, audio and gizmos kept as plain data.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public int renderQueue = 2000;
		public Material() { }
		public Material(Material source)
		{
			name = source.name; renderQueue = source.renderQueue;
			foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
			foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
		}
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string n, Color c) { colors[n] = c; }
		public Color GetColor(string n) { return colors.TryGetValue(n, out Color c) ? c : Color.white; }
		public void SetFloat(string n, float v) { floats[n] = v; }
		public float GetFloat(string n) { return floats.TryGetValue(n, out float v) ? v : 0; }
		public void SetInt(string n, int v) { floats[n] = v; }
		public int GetInt(string n) { return (int)GetFloat(n); }
	}

	public class Renderer : Component
	{
		[SerializeField] Material[] _shared = new Material[1];
		bool ownCopy;
		public bool enabled = true;
		/// <summary>
		/// These bounds are a box at the transform position sized by lossyScale. Unlike Unity, they
		/// ignore the mesh, the sprite and the rotation.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		public Material sharedMaterial { get { return _shared.Length > 0 ? _shared[0] : null; } set { _shared = new[] { value }; ownCopy = false; } }
		/// <summary>The first read makes this renderer's own copy, as in the engine.</summary>
		public Material material
		{
			get { MakeOwn(); return sharedMaterial; }
			set { sharedMaterial = value; ownCopy = true; }
		}
		public Material[] materials { get { MakeOwn(); return _shared; } set { _shared = value; ownCopy = true; } }
		void MakeOwn()
		{
			if (ownCopy) return;
			_shared = _shared.Select(m => m == null ? new Material() : new Material(m)).ToArray();
			ownCopy = true;
		}
	}
	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}
	public class Sprite : Object { }

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public int[] triangles = new int[0];
		public Bounds bounds;
		public int vertexCount { get { return vertices.Length; } }
		public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; triangles = new int[0]; bounds = new Bounds(); }
		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices) b.Encapsulate(v);
			bounds = b;
		}
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[vertices.Length];
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				Vector3 a = vertices[triangles[i]], b = vertices[triangles[i + 1]], c = vertices[triangles[i + 2]];
				Vector3 face = Vector3.Cross(b - a, c - a);
				n[triangles[i]] += face; n[triangles[i + 1]] += face; n[triangles[i + 2]] += face;
			}
			normals = n.Select(v => v.normalized).ToArray();
		}

		/// <summary>The placeholder unit cube: 24 vertices, 12 triangles, centred on the origin.</summary>
		internal static Mesh Cube()
		{
			List<Vector3> v = new List<Vector3>();
			List<int> t = new List<int>();
			foreach (Vector3 n in new[] { Vector3.up, Vector3.down, Vector3.right, Vector3.left, Vector3.forward, Vector3.back })
			{
				Vector3 a = Math.Abs(n.y) > 0 ? Vector3.right : Vector3.up;
				Vector3 b = Vector3.Cross(n, a);
				int s = v.Count;
				v.Add((n - a - b) * 0.5f); v.Add((n - a + b) * 0.5f); v.Add((n + a + b) * 0.5f); v.Add((n + a - b) * 0.5f);
				t.AddRange(new[] { s, s + 1, s + 2, s, s + 2, s + 3 });
			}
			Mesh m = new Mesh { name = "Cube", vertices = v.ToArray(), triangles = t.ToArray() };
			m.RecalculateNormals();
			m.RecalculateBounds();
			return m;
		}
	}
	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		/// <summary>
		/// Reading mesh returns the shared mesh itself, while Unity gives the filter its own copy
		/// on the first read.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class Light : Behaviour
	{
		public float intensity = 1, range = 10;
		public Color color = Color.white;
	}
	public class Halo : Behaviour { }

	public class Camera : Behaviour
	{
		public Color backgroundColor = Color.black;
		public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000;
		public float aspect { get { return (float)Screen.width / Screen.height; } }
	}

	public class RuntimeAnimatorController : Object { }
	public struct AnimatorStateInfo
	{
		internal string state;
		public bool IsName(string name) { return state == name; }
	}
	public class Animator : Behaviour
	{
		string current = "";
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1;
		public void Play(string stateName) { current = stateName; }
		/// <summary>
		/// The layer and normalizedTime arguments are ignored. The state changes at once, with no
		/// transition and no clip being played.
		/// </summary>
		public void Play(string stateName, int layer, float normalizedTime = 0) { current = stateName; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo { state = current }; }
		/// <summary>
		/// Floats and bools are only stored and read back. Unlike Unity, they never drive
		/// transitions, because the controller is never consulted.
		/// </summary>
		public void SetFloat(string n, float v) { floats[n] = v; }
		public float GetFloat(string n) { return floats.TryGetValue(n, out float v) ? v : 0; }
		public void SetBool(string n, bool v) { bools[n] = v; }
		public bool GetBool(string n) { return bools.TryGetValue(n, out bool v) && v; }
	}

	public class AudioClip : Object
	{
		public float length { get; internal set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}
	public class AudioSource : Behaviour
	{
		float startedAt, pausedFor;
		bool playing, paused;
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool loop, playOnAwake = true;
		/// <summary>
		/// Time keeps counting while paused and does not wrap when looping, unlike Unity. During a
		/// delayed start it is negative: Play(2f) at Time.time 10 gives -2 at time 10.
		/// </summary>
		public float time { get { return playing ? Time.time - startedAt : 0; } }
		public bool isPlaying
		{
			get
			{
				if (!playing || paused) return false;
				if (loop) return true;
				float length = clip == null ? 0 : clip.length / Math.Max(Math.Abs(pitch), 1e-4f);
				return Time.time - startedAt < length;
			}
		}
		public void Play() { Play(0); }
		public void Play(ulong delay) { Play((float)delay / 44100f); }
		public void Play(float delay) { playing = true; paused = false; startedAt = Time.time + delay; }
		public void Stop() { playing = false; paused = false; }
		public void Pause() { if (playing && !paused) { paused = true; pausedFor = Time.time; } }
		public void UnPause() { if (paused) { paused = false; startedAt += Time.time - pausedFor; } }
	}

	/// <summary>What the scene view would draw, kept so it can be read back.</summary>
	public static class Gizmos
	{
		public struct Line { public Vector3 from, to; public Color color; }
		public static readonly List<Line> lines = new List<Line>();
		public static readonly List<string> shapes = new List<string>();
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static void DrawLine(Vector3 from, Vector3 to) { lines.Add(new Line { from = matrix.MultiplyPoint(from), to = matrix.MultiplyPoint(to), color = color }); }
		public static void DrawRay(Vector3 from, Vector3 direction) { DrawLine(from, from + direction); }
		public static void DrawWireSphere(Vector3 center, float radius) { shapes.Add("WireSphere " + matrix.MultiplyPoint(center) + " " + radius); }
		public static void DrawSphere(Vector3 center, float radius) { shapes.Add("Sphere " + matrix.MultiplyPoint(center) + " " + radius); }
		public static void DrawWireCube(Vector3 center, Vector3 size) { shapes.Add("WireCube " + matrix.MultiplyPoint(center) + " " + size); }
		public static void DrawCube(Vector3 center, Vector3 size) { shapes.Add("Cube " + matrix.MultiplyPoint(center) + " " + size); }
		public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect) { shapes.Add("Frustum " + matrix.MultiplyPoint(center) + " " + fov); }
		internal static void Clear() { lines.Clear(); shapes.Clear(); color = Color.white; matrix = Matrix4x4.identity; }
	}
}

namespace UnityEngine.UI
{
	public class Image : Behaviour { public Color color = Color.white; public Sprite sprite; }
}
