/*
 * Grows the scale along scaleAxis by rate per second and raises the sprite's alpha from 0 to 1
 * over life seconds, then destroys the object. With the defaults, x and z grow by 15 over the 3
 * seconds.
 */
using UnityEngine;

public class GrowAndDestroy : MonoBehaviour {
  private float startTime;
  public float rate = 5.0f;
  public Vector3 scaleAxis = Vector3.right + Vector3.forward;
  private SpriteRenderer sr;
  public float life = 3f;
	
  void Start () {
    startTime = Time.time;
    sr = GetComponent<SpriteRenderer>();
  }

  void Update () {
    transform.localScale += scaleAxis * rate * Time.deltaTime;
    sr.color = ColorPalette.SetAlpha(sr.color, Mathf.Clamp01((Time.time - startTime)/life));
    
    if(Time.time - startTime >= life)
      Destroy(gameObject);
  }
}
