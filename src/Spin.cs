using UnityEngine;

/// <summary>
/// Adds rate degrees per second to each local Euler angle.
/// </summary>
public class Spin : MonoBehaviour {
	public Vector3 rate = Vector3.zero;
	Vector3 angles;

	void Update() {
		// Keeps its own angles, since Unity may re-express read-back Euler angles in another
		// equivalent form (X past 90 degrees); a rotation set elsewhere is read back in.
		if(transform.localRotation != Quaternion.Euler(angles)){ angles = transform.localEulerAngles; }
		angles += rate * Time.deltaTime;
		transform.localRotation = Quaternion.Euler(angles);
	}
}
