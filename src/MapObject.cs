/*
 * Base component for objects on the map, holding tile coordinates that are created on first
 * request and a remembered material that ResetToDefaultMaterial puts back on the renderer.
 */
using System;
using UnityEngine;

[Serializable]
public class MapObject : MonoBehaviour
{
	[SerializeField]
	public TileCoords coords;
	[HideInInspector]
	public Material defaultMaterial;
	public TileCoords GetCoords()
	{
		if (coords == null)
		{
			coords = new TileCoords();
		}

		return coords;
	}

	// Is done once
	public void InitDefaultMaterial()
	{
		MeshRenderer _mr = GetComponent<MeshRenderer>();
		// Only the first material seen is kept, because later calls find defaultMaterial already
		// set.
		if (_mr != null && defaultMaterial == null)
		{
			defaultMaterial = _mr.sharedMaterial;
		}
	}

	public void ResetToDefaultMaterial()
	{
		MeshRenderer _mr = GetComponent<MeshRenderer>();
		if (_mr != null)
		{
			_mr.sharedMaterial = defaultMaterial;
		}
	}
}
