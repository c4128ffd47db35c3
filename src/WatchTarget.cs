/*
 * Turns the transform's right axis toward a target, ignoring any axes zeroed in watchAxis (by
 * default the vertical one). It can later swing back to the right axis recorded at Start and then
 * go idle.
 */
using UnityEngine;

public class WatchTarget : MonoBehaviour {
	public Vector3 watchAxis = new Vector3(1f, 0f, 1f);
	private enum WatchState {idle, watching, returning}
	private WatchState wState;
	private Transform target;
	public float watchRate = 2f;
	public float returnRate = 0.5f;
	private Vector3 defaultWatch;

	void Start() {
		defaultWatch = transform.right;
	}

	public void StartWatching(Transform watchTarget) {
		target = watchTarget;
		wState = WatchState.watching;
	}

	public void StopWatching(bool returnToDefault = true) {
		if(returnToDefault) {
			wState = WatchState.returning;
		} else {
			wState = WatchState.idle;
		}
	}

	bool TurnTowards(Vector3 dir, float rate) {
		// Turns by at most rate radians per second and also eases the vector's length. It returns
		// true only when right exactly equals dir.
		transform.right = Vector3.RotateTowards(transform.right, dir, Time.deltaTime * rate, Time.deltaTime * rate);
		return transform.right == dir;
	}

	void Update() {
		switch(wState) {
			case WatchState.watching:
				Vector3 dir = MyMath.multiplyVectors( target.position - transform.position, watchAxis ).normalized;
				TurnTowards(dir, watchRate);
			break;
			case WatchState.returning:
				if( TurnTowards(defaultWatch, returnRate) ) {
					wState = WatchState.idle;
				}
			break;
		}
	}


}
