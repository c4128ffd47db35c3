using UnityEngine;

/// <summary>
/// Fades the source's volume by the player's distance measured only along axis.
/// </summary>
public class AxisControlledVolume : MonoBehaviour {

	//check to see how far it's away from the player on the correct axis 
	//then set volume accordingly
	
	public AudioSource audioSource;
	Transform player;
	
	public float minDist = 10;
	public float maxDist = 100;
	
	public Vector3 axis = Vector3.right;
	
	float maxVolume = 1;
	
	void Start(){
		if(audioSource == null){ audioSource = GetComponent<AudioSource>(); }
		// The inspector volume becomes the loudest level, so set it before play starts.
		maxVolume = audioSource.volume;
		ValidatePlayer();
	}
	
	
	bool ValidatePlayer(){
		if(player == null){
			// Looked up every frame until found, so a late-spawning player still gets picked up.
			player = Player.GetPlayer().transform;
		}
		return player != null;
	}
	
	void Update(){
		
		if(ValidatePlayer()){
			
			Vector3 dif = transform.position - player.position;
			
			float dist = MyMath.multiplyVectors(dif, axis).magnitude;
			
			// Full volume up to minDist: with min 10 and max 100, dist 55 gives (1 - 45/90) = 0.5 of
			// maxVolume.
			dist = Mathf.Clamp(dist, minDist, maxDist);
			
			// Reaches zero at maxDist; equal min and max divides by zero.
			float volume = (1-Mathf.Clamp01((dist-minDist)/(maxDist-minDist))) * maxVolume;
			
			audioSource.volume = volume;
			
		}
		
	}
	
	void OnDrawGizmos(){
		Gizmos.color = Color.white;
		Vector3 point = transform.position + Vector3.up*4;
		Gizmos.DrawLine(point - axis * maxDist, point + axis * maxDist);
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(point - axis * minDist, point + axis * minDist);
	}
	
}
