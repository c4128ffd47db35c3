/*
 * While a collider stays in this trigger, pushes its rigidbody, or its parent's when it has none,
 * along forceDirection turned into world space and scaled by force.
 */
using UnityEngine;

public class PhysicsTrigger : MonoBehaviour {
	public float force = 1;
	public Vector3 forceDirection = Vector3.up;
	public ForceMode forceMode;

	void Start () {
	
	}
	
	void OnTriggerStay (Collider other) {
		// Skips this trigger's own parent; kinematic bodies are left alone.
		if(other.transform != transform.parent) {
			Rigidbody rb = other.transform.GetComponent<Rigidbody>();
			rb = (rb == null && other.transform.parent != null) ? other.transform.parent.GetComponent<Rigidbody>() : rb ;
			if(rb != null) {
				if (!rb.isKinematic)
					rb.AddForce(transform.TransformDirection(forceDirection) * force, forceMode);
			}
		}
	}
	
	void Update () {
	
	}

	//Gizmos
	void OnDrawGizmos () {
		//direction
		Gizmos.color = Color.magenta;
		Gizmos.DrawLine(transform.position, transform.position + transform.TransformDirection(forceDirection) * 40);
	}
}
