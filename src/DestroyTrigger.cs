/*
 * Destroys every object entering the trigger unless it is on the Player layer.
 */
using UnityEngine;

public class DestroyTrigger : MonoBehaviour {

	void OnTriggerEnter(Collider other){
		if(other.gameObject.layer != LayerMask.NameToLayer("Player")){
			Debug.Log("Destroy "+other.name);
			Destroy(other.gameObject);
		}
	}

}
