// Stand-in for the Unity engine: how messages (Awake, Start, Update...) reach the scripts.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Lifecycle
	{
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static IEnumerable<Type> Lineage(Type t)
		{
			for (; t != null; t = t.BaseType) yield return t;
		}

		/// <summary>The most derived declaration of a message, private ones included.</summary>
		internal static MethodInfo Find(Type type, string name, Type arg)
		{
			if (methods.TryGetValue((type, name + arg), out MethodInfo m)) return m;
			foreach (Type t in Lineage(type))
			{
				if (t.Assembly == typeof(Object).Assembly) break;
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (mi.Name != name) continue;
					ParameterInfo[] ps = mi.GetParameters();
					if (arg == null ? ps.Length == 0 : ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(arg)) { m = mi; break; }
				}
				if (m != null) break;
			}
			methods[(type, name + arg)] = m;
			return m;
		}

		internal static void Send(object target, string name, object arg = null, Type argType = null)
		{
			MethodInfo m = Find(target.GetType(), name, argType ?? arg?.GetType());
			if (m == null) return;
			object result;
			// As in the engine, an exception in a script is logged and the frame goes on.
			try { result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException); return; }
			// This stub runs any message that returns an enumerator as a coroutine, including
			// Update, whereas Unity reports a script error for an Update declared as a coroutine.
			if (result is System.Collections.IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
		}

		internal static Component Construct(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			Serializer.FillEmptyLists(c);
			return c;
		}

		/// <summary>Awake and OnEnable once the object is active in the scene; Start comes before its first Update.</summary>
		internal static void Awaken(Component c)
		{
			if (!(c is Behaviour b) || b.awoken || c.gameObject.isAsset || !c.gameObject.activeInHierarchy || c.destroyed) return;
			b.awoken = true;
			Send(b, "Awake");
			if (b.enabled && !b.destroyed) Enable(b);
		}

		internal static void Enable(Behaviour b)
		{
			if (b.onEnableSent) return;
			b.onEnableSent = true;
			if (!b.started) Engine.pendingStart.Add(b);
			Send(b, "OnEnable");
		}

		internal static void Disable(Component c)
		{
			if (!(c is Behaviour b) || !b.onEnableSent) return;
			b.onEnableSent = false;
			Send(b, "OnDisable");
		}

		internal static void ActiveChanged(GameObject go, bool active)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is Behaviour b)) continue;
				if (!active) Disable(b);
				else if (!b.awoken) Awaken(b);
				else if (b.enabled) Enable(b);
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, active);
		}
	}
}
