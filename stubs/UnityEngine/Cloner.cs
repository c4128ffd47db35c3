// Stand-in for the Unity engine: Instantiate, cloning a whole hierarchy with its serialized fields.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			if (original is ScriptableObject so)
			{
				ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
				copy.name = so.name + "(Clone)";
				map[so] = copy;
				Serializer.CopyFields(so, copy, map);
				Lifecycle.Send(copy, "Awake");
				Lifecycle.Send(copy, "OnEnable");
				return copy;
			}
			// Any other kind of Object, such as a Material, fails this cast and throws
			// InvalidCastException, whereas Unity's Instantiate copies it.
			GameObject source = original is GameObject g ? g : ((Component)original).gameObject;

			bool was = Engine.buildingAsset;
			Engine.buildingAsset = false;
			GameObject root;
			try { root = Build(source, map); }
			finally { Engine.buildingAsset = was; }
			root.name = source.name + "(Clone)";
			foreach (var pair in map.ToList())
				if (pair.Key is Component) Serializer.CopyFields(pair.Key, pair.Value, map);
			if (position.HasValue) { root.transform.localPosition = position.Value; root.transform.localRotation = rotation.Value; }
			if (parent != null) root.transform.SetParent(parent, position.HasValue);
			if (root.activeInHierarchy)
				foreach (Component c in root.GetComponentsInChildren<Component>(true).ToArray()) Lifecycle.Awaken(c);
			return map[original];
		}

		/// <summary>The objects and fresh components of the hierarchy, not yet awake.</summary>
		static GameObject Build(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name) { layer = source.layer, tag = source.tag, isStatic = source.isStatic, hideFlags = source.hideFlags };
			if (!source.activeSelf) go.SetActive(false);
			if (source.transform is RectTransform) go.ReplaceTransform(new RectTransform());
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = Lifecycle.Construct(c.GetType());
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children)
				Build(child.gameObject, map).transform.SetParent(go.transform, false);
			return go;
		}
	}
}
