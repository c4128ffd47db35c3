using System;
using UnityEngine;

// Represents a set of meshes that can be assigned to tiles.
// Has all necessary tiles assigned that are used to configure outer terrain for one texture.
[Serializable]
public class MeshSet : ScriptableObject
{
	public Tile tl, t, tr, l, mid, r, bl, b, br, // outer tiles
		itl, itr, ibl, ibr; // inner tiles
	public TerrainType defaultTerrainType;

	public string setName = string.Empty;

	public static MeshSet CreateMeshSet()
	{
		MeshSet ms = CreateInstance<MeshSet>();
		ms.setName = "New MeshSet";
		return ms;
	}

	public Tile GetByTileType(TileType tt)
	{
		switch (tt)
		{
			case TileType.Mid:
				return mid;
			case TileType.Top:
				return t;
			case TileType.Right:
				return r;
			case TileType.Bottom:
				return b;
			case TileType.Left:
				return l;
			case TileType.TopLeft:
				return tl;
			case TileType.TopRight:
				return tr;
			case TileType.BottomLeft:
				return bl;
			case TileType.BottomRight:
				return br;
			case TileType.InnerTopLeft:
				return itl;
			case TileType.InnerTopRight:
				return itr;
			case TileType.InnerBottomLeft:
				return ibl;
			case TileType.InnerBottomRight:
				return ibr;
			default:
				return mid;
		}
	}
}
