/*
 * Shared utilities: float min and max, bulk changes to materials, renderer visibility and layers
 * across a transform's children, list and string helpers, and component, child and animator-state
 * lookups. The child-walking methods visit children by index through GetChild, and the recursive
 * ones descend depth-first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GEN {
	public static bool mapEditorIsOpen = false;

	public static float minValue(float a, float b) {
		return (a < b) ? a : b;
	}

	public static float maxValue(float a, float b) {
		return (a > b) ? a : b;
	}

	/// <summary>
	/// Only direct children are changed, not the parent or grandchildren.
	/// </summary>
	public static void SetMaterialInChildren(Material mat, Transform parent) {
		int childCount = parent.childCount;
		Transform child;
		MeshRenderer mRenderer;
		for(int i=0; i<childCount; i++) {
			child = parent.GetChild(i);
			mRenderer = child.GetComponent<MeshRenderer>();
			if(mRenderer != null) 
				mRenderer.sharedMaterial = mat;
		}
	}

	/// <summary>
	/// The parent's own renderer is left as it is; with setForSubChildren each child's whole
	/// subtree is handled depth-first.
	/// </summary>
	public static void SetEnableRendererInChildren(bool isEnabled, Transform parent, bool setForSubChildren = false) {
		int childCount = parent.childCount;
		Transform child;
		MeshRenderer mRenderer;
		for(int i=0; i<childCount; i++) {
			child = parent.GetChild(i);
			mRenderer = child.GetComponent<MeshRenderer>();
			if(mRenderer != null)
				mRenderer.enabled = isEnabled;

			if(setForSubChildren)
				SetEnableRendererInChildren(isEnabled, child, setForSubChildren);
		}
	}

	/// <summary>
	/// t itself always gets the layer; without recursive only its direct children follow, with it
	/// the entire hierarchy does.
	/// </summary>
	public static void SetLayerInChildrenAndSelf(Transform t, int layer, bool recursive = false) {
		t.gameObject.layer = layer;
		Transform child;
		for(int i=0; i<t.childCount; i++) {
			child = t.GetChild(i);
			if(recursive) {
				SetLayerInChildrenAndSelf(child, layer, recursive);
			} else {
				child.gameObject.layer = layer;
			}
		}
	}

	/// <summary>
	/// An absent value returns outOfRangeValue, 0 by default, which cannot be told apart from the
	/// first item unless another fallback is passed.
	/// </summary>
	public static int GetIndex<T>(List<T> list, T value, int outOfRangeValue = 0) {
		int i = list.IndexOf(value);
		if(i < 0) i = outOfRangeValue;
		return i;
	}

	/// <summary>
	/// Left-pads with zeros: digits 3 and "7" give "007"; a number already at least digits long
	/// comes back unchanged.
	/// </summary>
	public static string ZeroPrefixedNumber(int digits, string number) {
		string add = string.Empty;
		for(int i=0; i< (digits - number.Length); i++) {
			add += "0";
		}
		add += number;
		return add;
	}

	/// <summary>
	/// Searches the transform itself, then only its immediate parent, then its children through
	/// GetComponentInChildren.
	/// </summary>
	public static T GetComponentInParentOrChild<T>(Transform transform) {
		T t = transform.GetComponent<T>();
		if(t == null && transform.parent != null) {
			t = transform.parent.GetComponent<T>();
		}
		if(t == null) {
			t = transform.GetComponentInChildren<T>();
		}
		return t;
	}

	/// <summary>
	/// Checks direct children by name first, then searches each child's subtree in order and
	/// returns the first match, or null.
	/// </summary>
	public static Transform GetNestedChild(Transform inTransform, string name) {
		Transform t = inTransform.FindChild(name);
		if(t == null) {
			Transform child;
			for(int i=0; i<inTransform.childCount; i++) {
				child = inTransform.GetChild(i);
				t = GetNestedChild(child, name);
				if(t != null) break;
			}
		}
		return t;
	}

	public static bool isAnimationCurrent(Animator animator, string clipName) {
		// Only animator layer 0 is checked.
		return animator.GetCurrentAnimatorStateInfo(0).IsName(clipName);
	}
}
