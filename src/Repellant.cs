/*
 * Kills any Chaser found on the parent of a collider entering this trigger; colliders with no
 * parent, or whose parent has no Chaser, are ignored.
 */
using UnityEngine;

public class Repellant : MonoBehaviour {
	
	void Start ()
    {
	
	}

    void OnTriggerEnter (Collider other)
    {
        if (other.transform.parent != null)
        {
            Chaser chase = other.transform.parent.GetComponent<Chaser>();
            if (chase != null)
            {
                chase.Die();
            }
        }
    }
	
	void Update ()
    {
	
	}
}
