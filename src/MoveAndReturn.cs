/*
 * Slides the local position at speed units per second toward the start plus moveDistance, then
 * snaps back to the start and repeats. With a zero moveDistance the object never moves.
 */
using UnityEngine;

public class MoveAndReturn : MonoBehaviour {
  Vector3 defaultPos;
  public Vector3 moveDistance = Vector3.zero;
  public float speed = 1f;

	// Use this for initialization
	void Start () {
    defaultPos = transform.localPosition;
	}
  
  Vector3 target{
    get{
      return defaultPos+moveDistance;
    }
  }
	
	// Update is called once per frame
	void Update () {
    transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, Time.deltaTime * speed);

    if(transform.localPosition == target)
      transform.localPosition = defaultPos;
	}
}
