/*
 * Holds an axis-aligned box as min and max corners that start inverted at opposite infinities, so
 * the first SetIfLess and SetIfMore calls on each component take the candidate outright. PadValues
 * then widens the box on every axis.
 */
using UnityEngine;

public class Bounds {
	public Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
	public Vector3 max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);

	public float width { get { return Mathf.Abs(max.x - min.x); } }
	public float height { get { return Mathf.Abs(max.y - min.y); } }
	public float depth { get { return Mathf.Abs(max.z - min.z); } }

	public void SetIfLess(ref float currentValue, float candidate) {
		currentValue = candidate < currentValue ? candidate : currentValue;
	}

	public void SetIfMore(ref float currentValue, float candidate) {
		currentValue = candidate > currentValue ? candidate : currentValue;
	}

	float PadValue(float value, float pad) {
		// An infinite component is replaced by the pad alone, so min.x still at +infinity and
		// padded by 2 becomes -2 instead of staying infinite.
		return Mathf.Abs(value) == float.PositiveInfinity ? pad : value + pad;
	}

	public void PadValues(float pad) {
		min.x = PadValue(min.x, -pad);
		min.y = PadValue(min.y, -pad);
		min.z = PadValue(min.z, -pad);

		max.x = PadValue(max.x, pad);
		max.y = PadValue(max.y, pad);
		max.z = PadValue(max.z, pad);
	}
}
