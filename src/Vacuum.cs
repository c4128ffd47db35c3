/*
 * While a rigidbody, or its parent's, is in the trigger, pulls it toward this object's center, at
 * full force inside the inner range and fading out toward the collider radius read in Start.
 */
using UnityEngine;

public class Vacuum : MonoBehaviour {
	public float force = 1;
	public float maxForceAtDist = .8f;
	public ForceMode forceMode;
	float radius;
	Vector3 vacuumForce;

	void Start () {
		radius = GetComponent<SphereCollider>().radius;
	}
	
	//Gets the force pulling the target towards this vacuum, scaled down with distance beyond the full-strength range
	Vector3 GetVacuumforce(Transform target) {
		vacuumForce = transform.position - target.position;
		float dist = vacuumForce.magnitude;
		float fMaxDist = radius * maxForceAtDist;
		// With radius 1 and maxForceAtDist .8, dist .5 gives factor 1, dist .9 gives 1 - .1/.2 =
		// .5, and dist 1 gives 0.
		vacuumForce = vacuumForce.normalized * (1 - Mathf.Clamp01((dist - (fMaxDist))/(radius - fMaxDist))) * force;
		return vacuumForce;
	}	
	
	void OnTriggerStay (Collider other) {
		if(other.transform != transform.parent) {
			Rigidbody rb = other.transform.GetComponent<Rigidbody>();
			rb = (rb == null && other.transform.parent != null) ? other.transform.parent.GetComponent<Rigidbody>() : rb ;
			if(rb != null) {
				GetVacuumforce(other.transform);
				rb.AddForce(vacuumForce, forceMode);
			}
		}
	}

	//Gizmos
	void OnDrawGizmos () {
		//bounds
		float range = GetComponent<SphereCollider>().radius * maxForceAtDist;
		// Shows only the full-strength range, not the trigger's edge.
		Gizmos.color = Color.yellow * .75f;
		Gizmos.DrawWireSphere(transform.position, range);
	}
}
