using UnityEngine;

public class AlwaysFace : MonoBehaviour {
	public Vector3 direction = -Vector3.forward;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Overwritten every frame, so parent rotation never changes the facing.
		transform.forward = direction;
	}
}
