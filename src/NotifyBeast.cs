/*
 * A trigger that counts rigidbodies inside it and tells myBeast: enterState for each newly
 * arriving body, exitState once the last one has left. Its audio fades in on arrival and out on
 * emptying.
 */
using UnityEngine;
using System.Collections.Generic;

public class NotifyBeast : MonoBehaviour {
    public FloralBeast myBeast;
    public BeastState enterState;
    public BeastState exitState;

    private Rigidbody lastRig;
    private AudioPlayer audioPlayer;

    /// <summary>
    /// A body is listed once for each of its colliders inside, so it stays inside until the last
    /// one leaves.
    /// </summary>
    List<Rigidbody> contains = new List<Rigidbody>();


    void Start() {
        audioPlayer = GetComponent<AudioPlayer>();
    }

    Rigidbody GetRigidbody(Collider other) {
        // Colliders on the trigger's own parent are ignored; otherwise the body is looked up on
        // the collider, then one level up.
        if (other.transform != transform.parent) {
            var rig = other.transform.GetComponent<Rigidbody>();
            rig = rig == null && other.transform.parent != null ? other.transform.parent.GetComponent<Rigidbody>() : rig;
            return rig;
        }
        return null;
    }

    public void LostOne(Rigidbody lostRig) {
        // Drops every entry of that body at once, unlike an exit, which removes one; if that
        // empties the list, the exit notice names lastRig.
        contains.RemoveAll(r => r == lostRig);
        if (contains.Count == 0)
            myBeast.GetNotified(lastRig, exitState);
    }

    void OnTriggerEnter(Collider other) {
        var rig = GetRigidbody(other);
        // A repeated enter from a body already inside is only listed.
        if (rig != null && !contains.Contains(rig)) {
            lastRig = rig;
            contains.Add(rig);
            myBeast.GetNotified(rig, enterState);
            SetAudio(true);
        }
        else if (rig != null) contains.Add(rig);
    }

    void SetAudio(bool isPlaying) {
        if (audioPlayer != null) {
            if (isPlaying) {
                audioPlayer.PlaySound(0, 0);
                audioPlayer.StartFade(1, 0.2f);
            }
            else {
                audioPlayer.StartFade(0, 0.75f, true);
            }
        }
    }

    void OnTriggerExit(Collider other) {
        var rig = GetRigidbody(other);
        if (rig != null && contains.Contains(rig)) {
            lastRig = rig;
            // Remove takes out one entry, so a body with two colliders inside needs both to exit.
            contains.Remove(rig);
            if (contains.Count==0) {
                SetAudio(false);
                myBeast.GetNotified(rig, exitState);
            }
        }

    }
}
