/*
 * Lets callers play a random or sequential AudioPlayer sound at a given volume, unless canPlay is
 * false.
 */
using UnityEngine;

public class PlayAudioFromAnimation : MonoBehaviour {

	public AudioPlayer audioPlayer;
	public bool canPlay = true;
	
	public void PlaySound(float volume){
		if(canPlay){  audioPlayer.PlayRandomSound(volume); }
	}

	public void PlaySndSequentially(float volume){
		if(canPlay){  audioPlayer.PlaySoundSequentially(1,volume); }
	}

}
