/*
 * On Awake, sets every material of this object's renderer to renderQueue.
 */
using UnityEngine;

public class SetRenderQueue : MonoBehaviour {

	public int renderQueue = 3000;

	void Awake () {
		Renderer rend = GetComponent<Renderer>();
		foreach(Material mat in rend.materials)
			mat.renderQueue = renderQueue;
	}
}
