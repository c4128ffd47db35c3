/*
 * Base component that exposes each axis of the transform's world position, local position, local
 * scale and world or local Euler rotation as a single float, and finds direct children by tag.
 * Each setter reads the current vector, replaces one component and writes the whole vector back,
 * since Transform hands out Vector3 values that can't be changed in place.
 */
using UnityEngine;
using System.Collections.Generic;

public class MBehaviour : MonoBehaviour
{
	public float delay;

	/// <summary>
	/// Setting x moves the object along the world axis, which for a child also changes its
	/// localPosition.
	/// </summary>
	public float x { //world pos
		get { return this.transform.position.x; }
		set { this.transform.position = new Vector3(value, this.transform.position.y, this.transform.position.z); } }
	public float y { get { return this.transform.position.y; } set { this.transform.position = new Vector3(this.transform.position.x, value, this.transform.position.z); } }
	public float z { get { return this.transform.position.z; } set { this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, value); } }

	public float localX { get { return this.transform.localPosition.x; } set { this.transform.localPosition = new Vector3(value, this.transform.localPosition.y, this.transform.localPosition.z); } }
	public float localY { get { return this.transform.localPosition.y; } set { this.transform.localPosition = new Vector3(this.transform.localPosition.x, value, this.transform.localPosition.z); } }
	public float localZ { get { return this.transform.localPosition.z; } set { this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, value); } }

	public float scaleX { get { return this.transform.localScale.x; } set { this.transform.localScale = new Vector3(value, this.transform.localScale.y, this.transform.localScale.z); } }
	public float scaleY { get { return this.transform.localScale.y; } set { this.transform.localScale = new Vector3(this.transform.localScale.x, value, this.transform.localScale.z); } }
	public float scaleZ { get { return this.transform.localScale.z; } set { this.transform.localScale = new Vector3(this.transform.localScale.x, this.transform.localScale.y, value); } }
	/// <summary>
	/// The getter sums the three axes and multiplies by .33, so (1, 2, 3) reads as 1.98; the setter
	/// writes one value to all three axes.
	/// </summary>
	public float scale { get { return (this.transform.localScale.x + this.transform.localScale.y + this.transform.localScale.z) * .33f; } set { this.transform.localScale = Vector3.one * value; } }

	/// <summary>
	/// Reads come from Unity's Euler conversion of the stored rotation, usually in 0..360, so after
	/// setting eulerX to -10 it reads 350, and the other two axes may come back as different but
	/// equivalent angles.
	/// </summary>
	public float eulerX { //world rot
		get { return this.transform.eulerAngles.x; }
		set { this.transform.eulerAngles = new Vector3(value, this.transform.eulerAngles.y, this.transform.eulerAngles.z); } }
	public float eulerY { get { return this.transform.eulerAngles.y; } set { this.transform.eulerAngles = new Vector3(this.transform.eulerAngles.x, value, this.transform.eulerAngles.z); } }
	public float eulerZ { get { return this.transform.eulerAngles.z; } set { this.transform.eulerAngles = new Vector3(this.transform.eulerAngles.x, this.transform.eulerAngles.y, value); } }

	public float localEulerX { get { return this.transform.localEulerAngles.x; } set { this.transform.localEulerAngles = new Vector3(value, this.transform.localEulerAngles.y, this.transform.localEulerAngles.z); } }
	public float localEulerY { get { return this.transform.localEulerAngles.y; } set { this.transform.localEulerAngles = new Vector3(this.transform.localEulerAngles.x, value, this.transform.localEulerAngles.z); } }
	public float localEulerZ { get { return this.transform.localEulerAngles.z; } set { this.transform.localEulerAngles = new Vector3(this.transform.localEulerAngles.x, this.transform.localEulerAngles.y, value); } }

	public List<Transform> GetChildrenWithTag(string tag) { return GetChildrenWithTag(tag, this.transform); }
	public List<Transform> GetChildrenWithTag(string tag, Transform ofTransform) {
		Transform child;
		List<Transform> children = new List<Transform>();
		// Only direct children are checked, in sibling order; grandchildren are not searched, and
		// no match yields an empty list.
		for (int i = 0; i < ofTransform.childCount; i++) {
			child = ofTransform.GetChild(i);
			if (child.tag == tag)
				children.Add(child);
		}
		return children;
	}
}
