using UnityEngine;

/// <summary>
/// Adds rate degrees per second to each local Euler angle.
/// </summary>
public class Spin : MonoBehaviour {
	public Vector3 rate = Vector3.zero;

	void Update() {
		// Reads back the Euler angles each frame, which Unity may re-express in another equivalent
		// form.
		transform.localRotation = Quaternion.Euler(transform.localEulerAngles + rate * Time.deltaTime);
	}
}
