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
			// Stored for every body, ignored ones included, so the indices match the loop in
			// WakeUpAll.
			velocities.Add(rb.velocity);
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
		int i = 0;
		Rigidbody[] RBs = Object.FindObjectsOfType<Rigidbody>();
		foreach(Rigidbody rb in RBs) {
			if (rb.tag != "IgnoreGlobalCommands") {
				rb.isKinematic = false;
				// Assumes FindObjectsOfType returns the same bodies in the same order as at
				// SleepAll.
				rb.velocity = velocities[i];
			}
			i++;
		}

		//Deal with weirdo Chasers
		Chaser[] CSRs = Object.FindObjectsOfType<Chaser>();
		foreach(Chaser csr in CSRs) {
			csr.SetFreeze(false);
		}
	}

	//Storage property for resetting velocities of objects
	static private List<Vector3> velocities = new List<Vector3>();
}
