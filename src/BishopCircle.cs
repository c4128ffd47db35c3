/*
 * Collects the WatchTarget of each direct child once, in Awake. When a collider on the Player
 * layer enters this object's trigger, every collected watcher starts watching that collider's
 * transform, and they all stop when such a collider leaves. Children added after Awake are never
 * included.
 */
using System.Collections.Generic;
using UnityEngine;

public class BishopCircle : MonoBehaviour {
	List<WatchTarget> watchers = new List<WatchTarget>();

	void Awake () {
		Transform ith;
		WatchTarget watcher;
		for(int i=0; i < transform.childCount; i++){
			ith = transform.GetChild(i);
			watcher = ith.GetComponent<WatchTarget>();

			if(watcher != null)
				watchers.Add(watcher);
		}
	}

	void StartWatchers (Transform target) {
		foreach(WatchTarget watcher in watchers){
			watcher.StartWatching(target);
		}
	}

	void StopWatchers () {
		foreach(WatchTarget watcher in watchers){
			watcher.StopWatching();
		}
	}

  void OnTriggerEnter (Collider other) {
    if(other.gameObject.layer == LayerMask.NameToLayer("Player")){
      StartWatchers(other.transform);
    }
  }

  void OnTriggerExit (Collider other) {
    if(other.gameObject.layer == LayerMask.NameToLayer("Player")){
      StopWatchers();
    }
  }
}
