using UnityEngine;

public static class MyMath
{
	public static Vector3 v101 = new Vector3(1, 0, 1);
	public static Vector3 v110 = new Vector3(1, 1, 0);
	public static Vector3 v011 = new Vector3(0, 1, 1);

	public static float CalculateSpringForce(float tightness, float damping, float balance, float x, float deltaX)
	{
		// Replacing 0 with 0.005 avoids dividing 0 by 0 in the sign term and makes a zero input
		// push the negative way.
		x = (x == 0) ? 0.005f : x;
		return (-tightness * (Mathf.Abs(x) + balance) * (x / Mathf.Abs(x)) - damping * deltaX);
	}

	public static float negOrPos(float value, float zeroValue = 1)
	{
		// Returns -1 or 1, or zeroValue for an input of 0.
		if (value == 0)
			return zeroValue;
		else
			return value / Mathf.Abs(value);
	}

	/// <summary>
	/// percent is not clamped. For example, 0.5 between 2 and 6 gives 4, and 1.5 gives 8.
	/// </summary>
	public static float RangeValue(float percent, float min, float max)
	{
		return min + (percent * (max - min));
	}

	public static bool inRange(float value, float min, float max)
	{
		return value >= min && value <= max;
	}

	public static Vector3 multiplyVectors(Vector3 a, Vector3 b)
	{
		return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
	}

	public static Vector3 clampVectors(Vector3 a, Vector3 min, Vector3 max)
	{
		return new Vector3(
			Mathf.Clamp(a.x, min.x, max.x),
			Mathf.Clamp(a.y, min.y, max.y),
			Mathf.Clamp(a.z, min.z, max.z)
		);
	}

	public static Vector2 multiplyVectors(Vector2 a, Vector2 b)
	{
		return new Vector2(a.x * b.x, a.y * b.y);
	}

	public static Vector3 absVector(Vector3 value)
	{
		return new Vector3(Mathf.Abs(value.x), Mathf.Abs(value.y), Mathf.Abs(value.z));
	}
	public static Vector2 absVector(Vector2 value)
	{
		return new Vector2(Mathf.Abs(value.x), Mathf.Abs(value.y));
	}
	//
	// direction: the vector to snap
	// upAxis: additional rotation axis for the snapping
	// snap: degrees to snap to (90 would mean 90, 180, 270 and 360)
	//
	public static Vector3 SnapVectorOnAxis(Vector3 direction, Vector3 upAxis, float snap)
	{
		// First we remember the present magnitude of the vector
		float magnitude = direction.magnitude;
		// We make a rotation facing the vector, and using the given up direction,
		// we store it in a Quaternion and turn it rightaway into Euler angles.
		Quaternion look = Quaternion.LookRotation(direction, upAxis);
		Vector3 angles = look.eulerAngles;
		// We then round the angles to the nearest snap
		angles.x = Mathf.Round(angles.x / snap) * snap;
		angles.y = Mathf.Round(angles.y / snap) * snap;
		angles.z = Mathf.Round(angles.z / snap) * snap;
		// We turn the Euler angle to Quaternion again
		look = Quaternion.Euler(angles.x, angles.y, angles.z);
		// We then return the Quaternion turned back into a Vector3 and keep the original magnitude
		return look * Vector3.forward * magnitude;
	}
	//
	// returns a random rotation around an axis, snapping it
	//
	public static Quaternion RandomRotationAroundAxis(Vector3 axis, float angleIncrement)
	{
		// The clamp keeps stepCount between 1 and 360. With 90 the result is one of 0, 90, 180 or 270
		// degrees, and 360 itself is never chosen.
		angleIncrement = Mathf.Clamp(angleIncrement, 1f, 360f);
		float stepCount = 360f / angleIncrement;
		// convert random value to that axis value
		float angle = Mathf.Floor(Random.Range(0f, stepCount)) * angleIncrement;
		return Quaternion.AngleAxis(angle, axis);
	}

	public delegate float AdjustValue(float value);
	public static Vector3 AdjustVector3(Vector3 v, AdjustValue adjuster)
	{
		return new Vector3(adjuster(v.x), adjuster(v.y), adjuster(v.z));
	}
	public static Vector2 AdjustVector2(Vector2 v, AdjustValue adjuster)
	{
		return new Vector2(adjuster(v.x), adjuster(v.y));
	}

	public static Vector3 RotateAroundPivot(Vector3 point, Vector3 pivot, Quaternion angle)
	{
		Vector3 dir = point - pivot;
		// A rotation from Vector3.zero has no defined direction. The result rests on how
		// FromToRotation handles a zero vector.
		angle = angle * Quaternion.FromToRotation(Vector3.zero, dir);
		return angle * dir + pivot;
	}

}
