/*
 * Oscillates local scale per axis with sine phases that advance at rate radians per second. The
 * mode is chosen once, at Start.
 */
using UnityEngine;

public class SinScale : MonoBehaviour {
	private Vector3 defaultScale;
	public Vector3 magnitude = Vector3.zero;
	public Vector3 rate = Vector3.zero;
	private Vector3 p = Vector3.zero;
	public bool absolute = true;
	private delegate void Updater();
	private Updater updater;

	void Start() {
		defaultScale = transform.localScale;
		if(absolute) {
			updater = SetAbsolutely;
		} else {
            updater = SetRelatively;
		}
	}

	void SetAbsolutely() {
		p += rate * Time.deltaTime;
		transform.localScale = defaultScale + MyMath.multiplyVectors(magnitude, MyMath.AdjustVector3(p, Mathf.Sin));
	}

	/// <summary>
	/// Adds 1% of magnitude times the sine every frame, so the scale builds up step by step instead
	/// of returning to a base.
	/// </summary>
	void SetRelatively() {
		p += rate * Time.deltaTime;
		transform.localScale += MyMath.multiplyVectors(magnitude * 0.01f, MyMath.AdjustVector3(p, Mathf.Sin));
	}


	void Update() {
		updater();
	}
}
