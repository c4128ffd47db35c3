/*
 * Declares two enums: thirteen tile types, including inner corners, and the terrain types none and
 * ground.
 */
using UnityEngine;

	public enum TileType{
		Mid,
		Top,
		Right,
		Bottom,
		Left,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
		InnerTopLeft,
		InnerTopRight,
		InnerBottomLeft,
		InnerBottomRight
	}

	public enum TerrainType{
		none,
		ground
	}
