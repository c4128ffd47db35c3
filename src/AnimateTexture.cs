using UnityEngine;
using System.Collections;

public class AnimateTexture : MonoBehaviour
{
	public float fps = 10;
	Renderer render;
	int index = 0;

	// Use this for initialization
	void Start ()
	{
		render = GetComponent<Renderer>();
		StartCoroutine(Animate());
	}
	
	IEnumerator Animate ()
	{
		//while the game is running
		while (true)
		{
			index++;
			// sharedMaterial is changed, so every renderer using this material advances together.
			// The index keeps growing and the shader must wrap it.
			render.sharedMaterial.SetInt("_Index", index);
			// For example, an fps of 10 waits 0.1 seconds. An fps of 0 gives an infinite wait.
			yield return new WaitForSeconds(1 / fps);
		}
	}
}
