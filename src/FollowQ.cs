/*
 * Keeps an ordered chain of followers in which index 0 trails the queue's own transform and each
 * later follower trails the one before it. Every transform getter falls back to the queue's
 * transform when the requested follower does not exist, so a caller always gets a target. Removal
 * can hand the rear follower to the one ahead of the gap, while the stop methods ask followers to
 * stop without that correction.
 */
using UnityEngine;
using System.Collections.Generic;

public class FollowQ : MonoBehaviour {
	public List<Follower> followers = new List<Follower>();

	public void AddFollower(Follower follower) {
		// Adding a follower that is already present keeps its current place.
		if(!followers.Contains(follower)) {
			followers.Add(follower);
		}
	}
	public Transform LastTransform() {
		Follower follower = LastFollower();
		if(follower == null) {
			return transform;
		} else {
			return follower.transform;
		}
	}
	public Transform FirstTransform() {
		Follower follower = FirstFollower();
		if(follower == null) {
			return transform;
		} else {
			return follower.transform;
		}
	}
	public Transform GetTransform(int index) {
		Follower follower = GetFollower(index);
		if(follower == null) {
			return transform;
		} else {
			return follower.transform;
		}
	}
	public Transform LeadingTransform(Follower aheadOf) {
		Follower follower = LeadingFollower(aheadOf);
		if(follower == null) {
			return transform;
		} else {
			return follower.transform;
		}
	}
	public Follower LastFollower() {
		if(followers.Count == 0) {
			return null;
		} else {
			return followers[ followers.Count - 1 ];
		}
	}

	public Follower LeadingFollower(Follower aheadOf) {
		// index == 0 == followee
		int index = followers.IndexOf(aheadOf); 
		// A follower that is not in the list gives -1, and GetFollower(-2) returns null, the same
		// as for the head.
		if(index != 0 ) {
			return GetFollower(index - 1);
		} else {
			return null;
		}
	}

	public Follower FirstFollower() {
		if(followers.Count == 0) {
			return null;
		} else {
			return followers[0]; 
		}
	}

	public Follower GetFollower(int index) {
		if(index >= followers.Count || index < 0) {
			return null;
		}
		return followers[index];
	}

	public void RemoveFollower(Follower follower, bool correctTagalong = true) {
		int index = followers.IndexOf(follower);
		RemoveFollower(index, correctTagalong);
	}
	public void RemoveFollower(int index, bool correctTagalong = true) {
		// if correctTagalong && it's not the last in the q
		if(index != followers.Count - 1 && correctTagalong) {
			// get the one behind
			Follower afterRemoved = followers[index + 1];
			// For index 0, GetTransform(-1) yields the queue's own transform. Removing index 2 of
			// five retargets index 3 to index 1.
			afterRemoved.SetFollowTarget( GetTransform(index - 1) );
		}
		followers.RemoveAt(index);
	}

	public void StopAll(bool byCommand = false) {
		// Walks from the end, so a removal at index i during StopFollow leaves the indices still
		// to visit unchanged.
		for(int i = followers.Count - 1; i >= 0; i--) {
			Follower follower = followers[i];
			if(follower != null) {
				follower.StopFollow(false, byCommand);
			} 
		}
	}
	public void StopAllExcept(Follower exception, bool byCommand = false) {
		for(int i = followers.Count - 1; i >= 0; i--) {
			Follower follower = followers[i];
			if(follower != null && follower != exception) {
				follower.StopFollow(false, byCommand);
			} 
		}
	}
}
