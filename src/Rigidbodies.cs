using UnityEngine;
using System.Collections.Generic;

public static class Rigidbodies {
	/// <summary>
	/// Sets everything on the level with a rigidbody into a static kinematic state
	/// </summary>
	public static void SleepAll() {
		// Cleared so that repeated sleeps do not grow the list.
		velocities.Clear();
		Rigidbody[] RBs = Object.FindObjectsOfType<Rigidbody>();
		foreach(Rigidbody rb in RBs) {
			// Stored for every body, ignored ones included, keyed by the body itself for WakeUpAll.
			velocities[rb] = rb.velocity;
			if(rb.tag != "IgnoreGlobalCommands") {
				rb.isKinematic = true;
			}
		}

		//Deal with weirdo Chasers
		Chaser[] CSRs = Object.FindObjectsOfType<Chaser>();
		foreach(Chaser csr in CSRs) {
			csr.SetFreeze(true);
		}
	}

	/// <summary>
	/// Transforms everything in the game currently into active physics bodies
	/// </summary>
	public static void WakeUpAll() {
		Rigidbody[] RBs = Object.FindObjectsOfType<Rigidbody>();
		foreach(Rigidbody rb in RBs) {
			if (rb.tag != "IgnoreGlobalCommands") {
				rb.isKinematic = false;
				// A body that was not there at SleepAll keeps its own velocity.
				Vector3 v;
				if(velocities.TryGetValue(rb, out v)) rb.velocity = v;
			}
		}

		//Deal with weirdo Chasers
		Chaser[] CSRs = Object.FindObjectsOfType<Chaser>();
		foreach(Chaser csr in CSRs) {
			csr.SetFreeze(false);
		}
	}

	//Storage property for resetting velocities of objects
	static private Dictionary<Rigidbody, Vector3> velocities = new Dictionary<Rigidbody, Vector3>();
}
