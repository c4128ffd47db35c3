/*
 * Follows the target like FollowAtDist but never aims below minimumY, and stays across scene
 * loads.
 */
using UnityEngine;

public class PlayerCamera : FollowAtDist {
	
		
	public float minimumY;

	void Awake(){
		gameObject.isStatic = true;
		DontDestroyOnLoad(transform);
	}
	
	internal override void Follow(){
		Vector3 dest = new Vector3(target.position.x, (target.position.y < minimumY ? minimumY : target.position.y), target.position.z);
		transform.position = Vector3.SmoothDamp(transform.position, dest + offset, ref velocity, interpolation * Time.deltaTime);
	}
	
}
