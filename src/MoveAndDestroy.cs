/*
 * Moves the object in world space by moveRate per second and, if shrink is set, scales it linearly
 * from its starting scale to zero over life seconds. It is then destroyed; for example, at 1.5 of
 * 3 seconds the scale is half.
 */
using UnityEngine;

public class MoveAndDestroy : MonoBehaviour {
  public float life = 3f;
  float birthTime;
  public Vector3 moveRate;
  public bool shrink = true;
  Vector3 defaultScale;

	// Use this for initialization
	void Start () {
		birthTime = Time.time;
		defaultScale = transform.localScale;
	}
	
	// Update is called once per frame
	void Update () {
    transform.position += moveRate * Time.deltaTime;
    
    if(shrink)
			transform.localScale = defaultScale * (1f-Mathf.Clamp01((Time.time - birthTime)/life));

    if(Time.time - birthTime >= life)
      Destroy(gameObject);
	}
}
