/*
 * Moves this object each frame toward the target's position plus offset using SmoothDamp, keeping
 * its velocity between frames; nothing moves while target is null.
 */
using UnityEngine;

public class FollowAtDist : MonoBehaviour {
	
	public Transform target;
	public float interpolation = 5f;
	public Vector3 offset = Vector3.zero;
	internal Vector3 velocity = Vector3.zero;
	
	void Awake(){

	}
	
	void SetOffsetAsCurrentPosition(){
		if(target != null){
			offset = transform.position - target.position;
		}
	}
	
	internal virtual void Follow(){
		// The smoothing time scales with frame time, so a larger deltaTime gives a slower
		// approach.
		transform.position = Vector3.SmoothDamp(transform.position, target.position + offset, ref velocity, interpolation * Time.deltaTime);
	}
	
	public void SnapToPosition(){
		if(target != null){ SnapToPosition(target); }
	}
	public void SnapToPosition(Transform relativeTo){
		transform.position = relativeTo.position + offset;
	}
	
	void Update(){
		if(target != null){ Follow(); }
	}
}
