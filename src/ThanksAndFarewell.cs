/*
 * Pops a sprite in and out: its scale is the sine of a phase rising 5 radians per second, peaking
 * at about 0.31 s. Alpha fades at fadeSpeed while it shrinks, and the object is destroyed when the
 * phase reaches π, at about 0.63 s.
 */
using UnityEngine;

public class ThanksAndFarewell : MonoBehaviour {
	SpriteRenderer sr;
	float sProg;
	public float riseSpeed = 5f;
	public float fadeSpeed = 5f;

	void Start () {
		sr = GetComponent<SpriteRenderer>();
		transform.localScale = Vector3.zero;
	}
	
	void Update () {
		sProg += Time.deltaTime * 5f;
		sProg = Mathf.Clamp(sProg, 0, Mathf.PI);
		transform.localScale = Mathf.Sin(sProg) * Vector3.one;
		if(sProg >= Mathf.PI) {
			Destroy(gameObject);
		} else if(sProg >= Mathf.PI * 0.5f) {
			float alpha = sr.color.a;
			alpha = Mathf.MoveTowards(alpha, 0f, fadeSpeed * Time.deltaTime);
			sr.color = ColorPalette.SetAlpha(sr.color, alpha);
		}
	}
}
