/*
 * Sways the local position around its start point. Each axis follows the sine of a phase that
 * advances at rate radians per second, scaled by magnitude.
 */
using UnityEngine;

public class SinPosition : MonoBehaviour {
	private Vector3 defaultPos;
	public Vector3 magnitude = Vector3.zero;
	public Vector3 rate = Vector3.zero;
	private Vector3 sin;
	private Vector3 p = Vector3.zero;

	void Start() {
		defaultPos = transform.localPosition;
	}

	void Update() {
		p += rate * Time.deltaTime;
		sin = MyMath.AdjustVector3(p, Mathf.Sin);
		transform.localPosition = defaultPos + MyMath.multiplyVectors(magnitude, sin);
	}
}
