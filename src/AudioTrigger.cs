using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class to denote an area in which to play sounds on entering/exiting it
/// </summary>
public class AudioTrigger : MonoBehaviour
{
    public AudioPlayer audioPlayer; //Player This object utilizes
    public float volume = 1; //Volume sounds play at
    public bool playOnEnter = true; //Does it play on entering?
    public bool playOnExit = true; //Does it play on exiting?
    public bool onlySelectLayers; //Only certian layers can trigger the sound
    public List<string> layers; //Trigger layers 

    /// <summary>
    /// Checks for Audio Player, removes sound if none present
    /// </summary>
    void Start()
    {
        if (audioPlayer == null) { audioPlayer = GetComponent<AudioPlayer>(); }
        // Without an AudioPlayer both handlers only log, so trigger events never reach a null
        // player.
        if (audioPlayer == null)
        {
            HandleEnter = Empty;
            HandleExit = Empty;
        }
        else { HandleEnter = TriggerHandler; HandleExit = TriggerHandler; }
    }

    void Empty(Collider other)          //Display a Debug text 
    {
        Debug.Log("No Audio Player on " + gameObject.name); 
    }
	
    /// <summary>
    /// Check if the triggering object is allowed
    /// </summary>
    bool ObjectAllowed(GameObject go)
    {
        if (onlySelectLayers == true)
        {
            string layerName = LayerMask.LayerToName(go.layer);
            // Compares layer names, so entries in layers must match the project's layer names
            // exactly.
            return layers.Contains(layerName);
        }
        return true;
    }

    delegate void HandleTrigger(Collider other);
    HandleTrigger HandleEnter, HandleExit;

    /// <summary>
    /// Play a sound if a triggering object is allowed
    /// </summary>
    void TriggerHandler(Collider other)             
    {         
        if (ObjectAllowed(other.gameObject) == true)
        {
            // Ignores the player's lastClip and always plays a random clip from the ready set.
            audioPlayer.PlayRandomSound(volume);
        }
    }

    /// <summary>
    /// Trigger when entering
    /// </summary>
    void OnTriggerEnter(Collider other)             
    {
        if (playOnEnter == true) { HandleEnter(other); }
    }

    /// <summary>
    /// Triggers when exiting
    /// </summary>
    void OnTriggerExit(Collider other)              
    {
        if (playOnExit == true) { HandleExit(other); }
 	}
}
