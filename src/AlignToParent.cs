using UnityEngine;

public class AlignToParent : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Removes the vertical part of the local offset, so the right axis points away from the
		// parent on the horizontal plane.
		Vector3 parentDirection = MyMath.multiplyVectors(transform.localPosition.normalized, (Vector3.right+Vector3.forward));
		transform.right = parentDirection;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
