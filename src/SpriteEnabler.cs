/*
 * Turns every listed sprite renderer on or off together, and applies startEnabled once at Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteEnabler : MonoBehaviour {
	public List<SpriteRenderer> sprites;
	public bool startEnabled = true;

	void Start () {
		SetEnabled(startEnabled);
	}
	
	public void SetEnabled(bool isEnabled) {
		foreach(SpriteRenderer sprite in sprites) {
			sprite.enabled = isEnabled;
		}
	}
}
