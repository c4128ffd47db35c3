// Stand-in for the Unity engine: serialized fields, shared by Instantiate, the asset loader
// (Resources.Load) and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	internal static class Serializer
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		/// <summary>Public or [SerializeField] instance fields of a type the engine can serialize.</summary>
		internal static FieldInfo[] Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out FieldInfo[] found)) return found;
			List<FieldInfo> list = new List<FieldInfo>();
			foreach (Type t in Lifecycle.Lineage(type))
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !Serializable(f.FieldType)) continue;
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) list.Add(f);
				}
			return fieldCache[type] = list.ToArray();
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			// An array or List of arrays or Lists also counts as serializable here, because the
			// element check recurses, unlike Unity, which does not serialize nested collections.
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			if (t == typeof(object) || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
			// A struct without [Serializable] counts as serializable here, unlike Unity, which
			// serializes its own built-in structs such as Vector3 and otherwise only structs
			// marked [Serializable].
			return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
		}

		static bool IsList(Type t) { return t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)); }
		static Type ElementType(Type t) { return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]; }
		static IList NewList(Type t, int n)
		{
			return t.IsArray ? Array.CreateInstance(t.GetElementType(), n) : (IList)Activator.CreateInstance(t);
		}

		/// <summary>A null serialized List or array becomes empty, as the engine does.</summary>
		internal static void FillEmptyLists(object target)
		{
			// Only list fields are filled; a null field of a [Serializable] class stays null here,
			// unlike Unity, which never keeps such a field null and gives it a new instance.
			foreach (FieldInfo f in Fields(target.GetType()))
				if (IsList(f.FieldType) && f.GetValue(target) == null) f.SetValue(target, NewList(f.FieldType, 0));
		}

		/// <summary>Copies serialized fields; references to objects inside the clone point at the clones.</summary>
		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(from.GetType()))
				f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
			FillEmptyLists(to);
		}

		static object CopyValue(object value, Type type, Dictionary<Object, Object> map)
		{
			if (value == null) return null;
			if (value is Object o) return o && map.TryGetValue(o, out Object clone) ? clone : value;
			if (value is string || type.IsPrimitive || type.IsEnum || type.IsValueType) return value;
			if (IsList(type))
			{
				IList src = (IList)value;
				IList dst = NewList(type, src.Count);
				for (int i = 0; i < src.Count; i++)
				{
					object v = CopyValue(src[i], ElementType(type), map);
					if (type.IsArray) dst[i] = v; else dst.Add(v);
				}
				return dst;
			}
			object copy = Activator.CreateInstance(value.GetType(), true);
			CopyFields(value, copy, map);
			return copy;
		}

		// ----- reading the plain JSON format of the assets and of JsonUtility -----

		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
		internal static Type FindType(string name)
		{
			if (typeCache.TryGetValue(name, out Type t)) return t;
			t = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
				.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
				.Where(x => x.Name == name && (typeof(Object).IsAssignableFrom(x) || x.IsDefined(typeof(SerializableAttribute), false)))
				.OrderBy(x => x.Assembly == typeof(Object).Assembly ? 1 : 0).FirstOrDefault();
			if (t == null) throw new ArgumentException("Unknown type " + name);
			return typeCache[t.Name] = t;
		}

		internal class Context
		{
			internal GameObject root;
			internal readonly List<Action> fixups = new List<Action>();
		}

		/// <summary>Sets each member named in the JSON object; "type" names the object's own type.</summary>
		internal static void SetMembers(object target, JsonElement obj, Context ctx)
		{
			foreach (JsonProperty p in obj.EnumerateObject())
			{
				if (p.Name == "type") continue;
				Type t = target.GetType();
				FieldInfo f = Lifecycle.Lineage(t).Select(x => x.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)).FirstOrDefault(x => x != null);
				if (f != null) { ReadValue(p.Value, f.FieldType, ctx, v => f.SetValue(target, v)); continue; }
				PropertyInfo prop = t.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
				if (prop == null || !prop.CanWrite) throw new ArgumentException("No member " + p.Name + " on " + t.Name);
				ReadValue(p.Value, prop.PropertyType, ctx, v => prop.SetValue(target, v));
			}
		}

		static float F(JsonElement e, string name, int index)
		{
			if (e.ValueKind == JsonValueKind.Array) return index < e.GetArrayLength() ? e[index].GetSingle() : 0;
			return e.TryGetProperty(name, out JsonElement v) ? v.GetSingle() : 0;
		}

		internal static void ReadValue(JsonElement v, Type t, Context ctx, Action<object> set)
		{
			if (v.ValueKind == JsonValueKind.Null) { set(null); return; }
			if (t == typeof(string)) set(v.GetString());
			else if (t == typeof(bool)) set(v.GetBoolean());
			else if (t.IsEnum) set(v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt64()));
			else if (t.IsPrimitive) set(Convert.ChangeType(v.GetDouble(), t));
			else if (t == typeof(Vector3)) set(new Vector3(F(v, "x", 0), F(v, "y", 1), F(v, "z", 2)));
			else if (t == typeof(Vector2)) set(new Vector2(F(v, "x", 0), F(v, "y", 1)));
			else if (t == typeof(Color)) set(new Color(F(v, "r", 0), F(v, "g", 1), F(v, "b", 2), v.ValueKind == JsonValueKind.Array && v.GetArrayLength() < 4 ? 1 : F(v, "a", 3)));
			else if (t == typeof(Quaternion)) set(v.ValueKind == JsonValueKind.Array && v.GetArrayLength() == 3 ? Quaternion.Euler(F(v, "x", 0), F(v, "y", 1), F(v, "z", 2)) : new Quaternion(F(v, "x", 0), F(v, "y", 1), F(v, "z", 2), F(v, "w", 3)));
			else if (IsList(t))
			{
				int n = v.GetArrayLength();
				IList list = NewList(t, n);
				if (!t.IsArray) for (int i = 0; i < n; i++) list.Add(null);
				for (int i = 0; i < n; i++) { int k = i; ReadValue(v[i], ElementType(t), ctx, x => list[k] = x); }
				set(list);
			}
			else if (typeof(Object).IsAssignableFrom(t)) ReadObject(v, t, ctx, set);
			else
			{
				object inst = Activator.CreateInstance(t, true);
				FillEmptyLists(inst);
				SetMembers(inst, v, ctx);
				set(inst);
			}
		}

		static readonly Dictionary<string, Object> art = new Dictionary<string, Object>();
		static Object Art(string key, Func<Object> make) { return art.TryGetValue(key, out Object o) ? o : art[key] = make(); }
		internal static void ResetArt() { art.Clear(); }

		static void ReadObject(JsonElement v, Type t, Context ctx, Action<object> set)
		{
			if (v.TryGetProperty("ref", out JsonElement r))
			{
				string path = r.GetString();
				string comp = v.TryGetProperty("type", out JsonElement ct) ? ct.GetString() : null;
				ctx.fixups.Add(() =>
				{
					Transform tr = path == "." ? ctx.root.transform : ctx.root.transform.Find(path);
					if (tr == null) throw new ArgumentException("No object at " + path + " in " + ctx.root.name);
					object target = comp != null ? tr.gameObject.GetComponent(comp) : t == typeof(GameObject) ? tr.gameObject : t.IsAssignableFrom(tr.GetType()) ? tr : tr.gameObject.GetComponent(t);
					set(target);
				});
			}
			else if (v.TryGetProperty("res", out JsonElement res))
			{
				Object asset = Resources.Load(res.GetString(), typeof(Component).IsAssignableFrom(t) ? typeof(GameObject) : t);
				set(asset is GameObject g && typeof(Component).IsAssignableFrom(t) ? g.GetComponent(t) : asset);
			}
			else if (v.TryGetProperty("clip", out JsonElement clip))
				set(Art("clip:" + clip.GetString(), () => new AudioClip { name = clip.GetString(), length = v.TryGetProperty("length", out JsonElement l) ? l.GetSingle() : 1 }));
			else if (v.TryGetProperty("mesh", out JsonElement mesh)) set(Art("mesh:" + mesh.GetString(), () => { Mesh m = Mesh.Cube(); m.name = mesh.GetString(); return m; }));
			else if (v.TryGetProperty("sprite", out JsonElement sprite)) set(Art("sprite:" + sprite.GetString(), () => new Sprite { name = sprite.GetString() }));
			else if (v.TryGetProperty("material", out JsonElement mat)) set(Art("material:" + mat.GetString(), () => new Material { name = mat.GetString() }));
			else if (v.TryGetProperty("controller", out JsonElement ctl)) set(Art("controller:" + ctl.GetString(), () => new RuntimeAnimatorController { name = ctl.GetString() }));
			else if (v.TryGetProperty("type", out JsonElement so)) set(LoadScriptable(v, FindType(so.GetString()), ctx));
			else throw new ArgumentException("Cannot read a " + t.Name + " from " + v);
		}

		internal static ScriptableObject LoadScriptable(JsonElement v, Type t, Context ctx)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(t, true);
			FillEmptyLists(so);
			SetMembers(so, v, ctx);
			Lifecycle.Send(so, "OnEnable");
			return so;
		}

		internal static GameObject LoadGameObject(JsonElement e, Context ctx)
		{
			GameObject go = new GameObject(e.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject");
			if (ctx.root == null) ctx.root = go;
			if (e.TryGetProperty("layer", out JsonElement layer)) go.layer = layer.ValueKind == JsonValueKind.Number ? layer.GetInt32() : LayerMask.NameToLayer(layer.GetString());
			if (e.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
			if (e.TryGetProperty("active", out JsonElement active) && !active.GetBoolean()) go.SetActive(false);
			if (e.TryGetProperty("static", out JsonElement st)) go.isStatic = st.GetBoolean();
			if (e.TryGetProperty("position", out JsonElement pos)) go.transform.localPosition = new Vector3(F(pos, "x", 0), F(pos, "y", 1), F(pos, "z", 2));
			if (e.TryGetProperty("euler", out JsonElement eu)) go.transform.localRotation = Quaternion.Euler(F(eu, "x", 0), F(eu, "y", 1), F(eu, "z", 2));
			if (e.TryGetProperty("scale", out JsonElement sc)) go.transform.localScale = new Vector3(F(sc, "x", 0), F(sc, "y", 1), F(sc, "z", 2));
			if (e.TryGetProperty("components", out JsonElement comps))
				foreach (JsonElement c in comps.EnumerateArray())
				{
					Type t = FindType(c.GetProperty("type").GetString());
					Component comp = t == typeof(Transform) ? go.transform : go.AddComponent(t);
					SetMembers(comp, c, ctx);
				}
			if (e.TryGetProperty("children", out JsonElement children))
				foreach (JsonElement c in children.EnumerateArray())
					LoadGameObject(c, ctx).transform.SetParent(go.transform, false);
			return go;
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		internal static void Reset() { cache.Clear(); Serializer.ResetArt(); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		/// <summary>Reads Resources/path.json beside the program once and keeps the asset out of the scene.</summary>
		public static Object Load(string path, Type type)
		{
			if (!cache.TryGetValue(path, out Object asset))
			{
				// The asset is read from a JSON file in a Resources folder beside the program,
				// unlike Unity, which loads assets built into the player; a missing asset gives
				// null in both.
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
				if (!File.Exists(file)) return null;
				using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file));
				JsonElement root = doc.RootElement;
				Serializer.Context ctx = new Serializer.Context();
				bool was = Engine.buildingAsset;
				Engine.buildingAsset = true;
				try
				{
					asset = root.TryGetProperty("type", out JsonElement t) && !root.TryGetProperty("components", out _)
						? Serializer.LoadScriptable(root, Serializer.FindType(t.GetString()), ctx)
						: Serializer.LoadGameObject(root, ctx);
					foreach (Action fix in ctx.fixups) fix();
				}
				finally { Engine.buildingAsset = was; }
				cache[path] = asset;
			}
			if (type.IsInstanceOfType(asset)) return asset;
			return asset is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
		}
	}

	public static class JsonUtility
	{
		public static string ToJson(object obj, bool prettyPrint = false)
		{
			using MemoryStream ms = new MemoryStream();
			using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint }))
				Write(w, obj);
			return System.Text.Encoding.UTF8.GetString(ms.ToArray());
		}

		static void Write(Utf8JsonWriter w, object value)
		{
			switch (value)
			{
				case null: w.WriteNullValue(); return;
				case string s: w.WriteStringValue(s); return;
				case bool b: w.WriteBooleanValue(b); return;
				case Enum e: w.WriteNumberValue(Convert.ToInt64(e)); return;
				case float f: w.WriteNumberValue(f); return;
				case double d: w.WriteNumberValue(d); return;
				case Object o: w.WriteStartObject(); w.WriteNumber("instanceID", o.GetInstanceID()); w.WriteEndObject(); return;
				case IList list: w.WriteStartArray(); foreach (object x in list) Write(w, x); w.WriteEndArray(); return;
			}
			if (value.GetType().IsPrimitive) { w.WriteNumberValue(Convert.ToInt64(value)); return; }
			w.WriteStartObject();
			IEnumerable<FieldInfo> fields = value is Vector3 || value is Vector2 || value is Color || value is Quaternion
				? value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public) : Serializer.Fields(value.GetType());
			foreach (FieldInfo f in fields) { w.WritePropertyName(f.Name); Write(w, f.GetValue(value)); }
			w.WriteEndObject();
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		/// <summary>Invalid text throws ArgumentException, as the engine does.</summary>
		public static object FromJson(string json, Type type)
		{
			// A type derived from Object is created with Activator here, unlike Unity, whose
			// FromJson throws ArgumentException for MonoBehaviour and ScriptableObject types.
			object inst = Activator.CreateInstance(type, true);
			FromJsonOverwrite(json, inst);
			return inst;
		}
		public static void FromJsonOverwrite(string json, object target)
		{
			try
			{
				using JsonDocument doc = JsonDocument.Parse(json);
				if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must be an object");
				Serializer.Context ctx = new Serializer.Context();
				foreach (JsonProperty p in doc.RootElement.EnumerateObject())
				{
					FieldInfo f = Serializer.Fields(target.GetType()).FirstOrDefault(x => x.Name == p.Name);
					if (f != null && !typeof(Object).IsAssignableFrom(f.FieldType)) Serializer.ReadValue(p.Value, f.FieldType, ctx, v => f.SetValue(target, v));
				}
				Serializer.FillEmptyLists(target);
			}
			catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is FormatException)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
		}
	}
}
