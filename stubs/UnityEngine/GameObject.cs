// Stand-in for the Unity engine: GameObject, its components and their lifecycle.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset, keepOnLoad;
		bool _active = true;
		public int layer;
		/// <summary>
		/// Any string is accepted as a tag in this stub, whereas Unity throws for a tag that isn't
		/// defined in the project.
		/// </summary>
		public string tag = "Untagged";
		public bool isStatic;
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			isAsset = Engine.buildingAsset;
			transform = new Transform();
			Attach(transform);
			if (!isAsset) Engine.sceneObjects.Add(this);
			foreach (Type t in types) AddComponent(t);
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
		}

		internal void ReplaceTransform(Transform t)
		{
			Transform old = transform;
			t.CopyFrom(old);
			components[components.IndexOf(old)] = t;
			t.gameObject = this;
			transform = t;
		}

		public bool activeSelf { get { return _active; } }
		public bool activeInHierarchy { get { return _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool value)
		{
			if (_active == value) return;
			bool was = activeInHierarchy;
			_active = value;
			if (was != activeInHierarchy) Lifecycle.ActiveChanged(this, activeInHierarchy);
		}

		public Component AddComponent(Type type)
		{
			Component c = Lifecycle.Construct(type);
			if (c is Transform t) { ReplaceTransform(t); return t; }
			Attach(c);
			Lifecycle.Awaken(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal void RemoveComponent(Component c)
		{
			Lifecycle.Disable(c);
			Lifecycle.Send(c, "OnDestroy");
			c.destroyed = true;
			components.Remove(c);
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public Component GetComponent(string type)
		{
			return components.FirstOrDefault(c => !c.destroyed && Lifecycle.Lineage(c.GetType()).Any(t => t.Name == type));
		}
		public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}
		void Collect<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			found.AddRange(GetComponents<T>());
			foreach (Transform child in transform.children.ToArray()) child.gameObject.Collect(found, includeInactive);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null && !(c is Object o && !o)) return c;
			}
			return default(T);
		}

		/// <summary>
		/// An undefined tag gives an empty array here, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string t)
		{
			return Engine.sceneObjects.Where(g => !g.destroyed && g.activeInHierarchy && g.tag == t).ToArray();
		}

		public static GameObject Find(string n)
		{
			return Engine.sceneObjects.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && g.name == n);
		}

		internal void DestroyNow()
		{
			if (destroyed) return;
			foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
			foreach (Component c in components.ToArray())
			{
				Lifecycle.Disable(c);
				Lifecycle.Send(c, "OnDestroy");
				c.destroyed = true;
			}
			destroyed = true;
			if (transform.parent != null) transform.parent.children.Remove(transform);
			Engine.sceneObjects.Remove(this);
		}
	}

	public class Component : Object
	{
		internal GameObject _gameObject;
		public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }
		public Transform transform { get { return _gameObject == null ? null : _gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public override string name { get { return gameObject == null ? base.name : gameObject.name; } set { if (gameObject == null) base.name = value; else gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (gameObject != null && gameObject.activeInHierarchy && awoken)
				{
					if (value) Lifecycle.Enable(this); else Lifecycle.Disable(this);
				}
			}
		}
		internal bool awoken, started, onEnableSent;
		public bool isActiveAndEnabled { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// This stub starts the coroutine even on an inactive object, where Unity logs an error and
		/// does not start it.
		/// </summary>
		public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
		{
			Coroutine co = new Coroutine(this, routine);
			Engine.coroutines.Add(co);
			co.Step();
			return co;
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly Stack<System.Collections.IEnumerator> stack = new Stack<System.Collections.IEnumerator>();
		internal float resumeAt;
		internal bool done;
		internal Coroutine(MonoBehaviour owner, System.Collections.IEnumerator routine) { this.owner = owner; stack.Push(routine); }

		internal void Step()
		{
			while (!done && stack.Count > 0)
			{
				bool more;
				try { more = stack.Peek().MoveNext(); }
				catch (Exception e) { Debug.LogError(e); break; }
				if (!more) { stack.Pop(); continue; }
				object y = stack.Peek().Current;
				if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
				else if (y is System.Collections.IEnumerator nested) { stack.Push(nested); continue; }
				// Any other yielded value, including a Coroutine, resumes on the next frame,
				// whereas Unity waits for a yielded Coroutine to finish.
				return;
			}
			done = true;
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			Serializer.FillEmptyLists(so);
			Lifecycle.Send(so, "Awake");
			Lifecycle.Send(so, "OnEnable");
			return so;
		}
	}
}
