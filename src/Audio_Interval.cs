/*
 * Plays a random AudioPlayer sound whenever the time since the last play reaches a wait drawn
 * between minWait and maxWait, then draws the next wait.
 */
using UnityEngine;

public class Audio_Interval : MonoBehaviour {

	public AudioPlayer audioPlayer;
	float wait = 0;
	float lastPlayed;
	
	public bool useInitialWait;
	public float initialWait = 0;
	public float minWait = 2f;
	public float maxWait = 5f;
	
	public float minVolume = 1;
	public float maxVolume = 1;
	 
	void Start(){
		if(audioPlayer == null){
			audioPlayer = GetComponent<AudioPlayer>();
		}
		
		SetWait();
		lastPlayed = Time.time;
		
		// Replaces only the first wait; later waits come from SetWait.
		if(useInitialWait){
			wait = initialWait;
		}
	}
	
	void SetWait(){
		wait = Random.Range(minWait, maxWait);
	}
	
	void PlaySound(){
		audioPlayer.PlayRandomSound(Random.Range(minVolume, maxVolume));
		lastPlayed = Time.time;
		SetWait();
	}
	
	void Update(){
		if(Time.time - lastPlayed >= wait){
			PlaySound();
		}                         
	}
	
}
