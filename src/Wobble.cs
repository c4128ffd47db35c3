/*
 * Rotates around the start rotation by magnitude degrees times the sine of a phase p that advances
 * at rate radians per second.
 */
using UnityEngine;

public class Wobble : MonoBehaviour {
	Quaternion defaultRotation;
	public float p;
	public Vector3 magnitude = Vector3.zero;
	public float rate = 2f;
	
	void Start () {
		defaultRotation = transform.localRotation;
	}

	void Update () {
		p += Time.deltaTime * rate;
		transform.localRotation = defaultRotation * Quaternion.Euler( Mathf.Sin(p) * magnitude );
	}
}
