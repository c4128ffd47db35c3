/*
 * Tile position plus the layer it belongs to, kept as a ScriptableObject; CreateNew makes an
 * instance and fills it in one call.
 */
using System;
using UnityEngine;

[Serializable]
public class TileCoords : ScriptableObject
{
	public int x = 0, z = 0;
	public Layer layer;

	public static TileCoords CreateNew(Layer _layer, int _x = 0, int _z = 0)
	{
		TileCoords _t = ScriptableObject.CreateInstance<TileCoords>();
		_t.SetValues(_layer, _x, _z);
		return _t;
	}

	public void SetValues(Layer _layer, int _x = 0, int _z = 0)
	{
		x = _x;
		z = _z;
		layer = _layer;
	}
}
