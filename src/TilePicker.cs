/*
 * Chooses a mesh set and a tile type for a grid cell from what surrounds it. Scans OR MatchType
 * flags for the four edge cells, the four diagonals, or the same cell on the layers below and
 * above. A cell counts as filled when it holds a tile or the cached options disallow it.
 * PickMeshSet reads the vertical and neighbour profiles to choose a set, and PickTile maps the
 * same-layer profile to a TileType and fetches it from the set. The scan and count helpers read
 * the options without loading them, so GetOptions must run first, as PickTile, PickMeshSet and
 * CountNeighbours do.
 */
using UnityEngine;


public class TilePicker
{
	public static TileType lastTileType;
	public static string spb = string.Empty; // used for debug messages in Bubble Generator
	static MapOptions options;

	/// <summary>
	/// Reloads when nothing is cached, when forced, or when the cached label differs from
	/// MapOptions.activeOptions.
	/// </summary>
	public static void GetOptions(bool forceChange = false)
	{
		if (options == null || forceChange)
			options = MapOptions.GetOptions(MapOptions.activeOptions);
		else if (options.label != MapOptions.activeOptions)
			options = MapOptions.GetOptions(MapOptions.activeOptions);
	}

	/// <summary>
	/// True on the first listed side that neither profile has. For example, a = Left, b = Left |
	/// Top and sides Left, Top, Right give true on Right. No sides gives false.
	/// </summary>
	public static bool SharedEdge(MatchType a, MatchType b, params MatchType[] sides)
	{
		foreach (MatchType side in sides)
		{
			if (!TypeContains(a, side) && !TypeContains(b, side))
				return true;
		}
		return false;
	}

	public static Tile PickTile(MeshSet meshSet, int tileX, int tileZ, Map map, Layer layer)
	{
		GetOptions();
		//matchType at this time has not been 'shaped' by the bubbles of the same layer, only the layer before it
		MatchType mt = ScanNeighbours(MatchType.None, tileX, tileZ, layer);
		mt = ScanAdjacent(mt, tileX, tileZ, layer);

		// The chosen type is kept in lastTileType before the tile is fetched.
		lastTileType = PickTileTypeBasedOnMatchType(mt, meshSet);
		return meshSet.GetByTileType(lastTileType);
	}

	public static MatchType ScanSurroundings(MatchType mt, int tileX, int tileZ, Layer layer)
	{
		mt = ScanNeighbours(mt, tileX, tileZ, layer);
		mt = ScanAdjacent(mt, tileX, tileZ, layer);
		return mt;
	}

	public static MatchType ScanNeighbours(MatchType mt, int tileX, int tileZ, Layer layer)
	{
		ScanDepth(ref mt, tileX, tileZ, layer, MatchType.Top, MatchType.Bottom);
		ScanHorizontal(ref mt, tileX, tileZ, layer, MatchType.Left, MatchType.Right);
		return mt;
	}

	public static MatchType ScanAdjacent(MatchType mt, int tileX, int tileZ, Layer layer)
	{
		// The row z+1 gives the top corners and z-1 the bottom ones, from their x-1 and x+1 cells.
		ScanHorizontal(ref mt, tileX, tileZ + 1, layer, MatchType.TopLeft, MatchType.TopRight);
		ScanHorizontal(ref mt, tileX, tileZ - 1, layer, MatchType.BottomLeft, MatchType.BottomRight);
		return mt;
	}

	public static MatchType ScanDepth(ref MatchType mt, int tileX, int tileZ, Layer layer, MatchType topType, MatchType bottomType)
	{
		// Two passes: z-1 with v = -1 picks bottomType, and z+1 with v = 1 picks topType. Flags
		// are only ORed in, never cleared.
		for (int i = tileZ - 1, v = -1; i <= tileZ + 1; i += 2, v += 2)
		{
			// current layer
			if (layer.GetTile(tileX, i) != null || !options.TileAllowed(tileX, i))
				mt |= PickType(v, bottomType, topType);
		}

		return mt;
	}

	/// <summary>
	/// This compares the same cell on the layers one index below and one above. A disallowed cell
	/// sets the flag of each of those layers that exists.
	/// </summary>
	public static MatchType ScanVertical(ref MatchType mt, int tileX, int tileZ, Layer layer, Map map, MatchType higherType, MatchType lowerType)
	{
		Layer other;
		// i = -1 checks the layer below and maps to lowerType; i = 1 checks the layer above and
		// maps to higherType.
		for (int i = -1; i <= 1; i += 2)
		{
			other = map.GetLayer(layer.index + i, false);
			if (other != null && (other.GetTile(tileX, tileZ) != null || !options.TileAllowed(tileX, tileZ)))
				mt |= PickType(i, lowerType, higherType);
		}
		return mt;
	}

	public static MatchType ScanHorizontal(ref MatchType mt, int tileX, int tileZ, Layer layer, MatchType leftType, MatchType rightType)
	{
		for (int i = tileX - 1, v = -1; i <= tileX + 1; i += 2, v += 2)
		{
			if (layer.GetTile(i, tileZ) != null || !options.TileAllowed(i, tileZ))
				mt |= PickType(v, leftType, rightType);
		}
		return mt;
	}

// if a tile is evaluated with TileTypeSet.ML but on top of another map, this method
// will catch it and change it into a floater tile
	public static bool IsSurrounded(int tileX, int tileZ, Map map, Layer layer)
	{
		Layer above = map.GetLayer(layer.index + 1, false);
		Layer below = map.GetLayer(layer.index - 1, false);
		if (above == null || below == null) return false;
		if (CountNeighbours(tileX, tileZ, layer, TerrainType.none) != 4) return false;
		if (above.GetTile(tileX, tileZ) == null || below.GetTile(tileX, tileZ) == null) return false;
		return true;
	}

// this method will check if the tile has no support - therefore it is a floater

	public static bool IsFloater(int tileX, int tileZ, Layer layer)
	{
		if (layer.GetTile(tileX, tileZ) == null) return false;

		int neighbourCount = CountNeighbours(tileX, tileZ, layer, TerrainType.none);

		// Fewer than two filled edges make a floater. With exactly two, only an opposite pair
		// (Left and Right, or Top and Bottom) does, as in a strip one tile wide; an L pair such as
		// Left and Top does not.
		if (neighbourCount < 2)
			return true;
		if (neighbourCount == 2)
		{
			MatchType mt = ScanNeighbours(MatchType.None, tileX, tileZ, layer);
			if (TypeContains(mt, MatchType.Left | MatchType.Right) || TypeContains(mt, MatchType.Top | MatchType.Bottom))
				return true;
		}
		return false;
	}

	public static int CountNeighbours(int tileX, int tileZ, Layer layer, TerrainType terrainType = TerrainType.none)
	{
		// Loads the options, since the count helpers read them.
		GetOptions();
		int count = CountHorizontal(tileX, tileZ, layer, terrainType);
		count += CountDepth(tileX, tileZ, layer, terrainType);
		return count;
	}

	public static int CountSurroundings(int tileX, int tileZ, Layer layer, TerrainType terrainType = TerrainType.none)
	{
		// Adds the diagonal cells, so the total runs from 0 to 8.
		int count = CountNeighbours(tileX, tileZ, layer, terrainType);
		count += CountHorizontal(tileX, tileZ - 1, layer, terrainType);
		count += CountHorizontal(tileX, tileZ + 1, layer, terrainType);
		return count;
	}

	static int CountHorizontal(int tileX, int tileZ, Layer layer, TerrainType terrainType = TerrainType.none)
	{
		int count = 0;
		Tile tile;
		for (int x = tileX - 1;  x <= tileX + 1;  x+=2)
		{
			tile = layer.GetTile(x, tileZ);
			// An allowed empty cell is skipped. A disallowed empty cell counts only with
			// TerrainType.none. An occupied cell counts with none or with a matching terrain.
			if (options.TileAllowed(x, tileZ) && tile == null)
				continue;
			if (terrainType == TerrainType.none || (tile != null && tile.terrainType == terrainType))
				count++;
		}
		return count;
	}
	
	static int CountDepth(int tileX, int tileZ, Layer layer, TerrainType terrainType = TerrainType.none)
	{
		int count = 0;
		Tile tile;
		for (int z = tileZ - 1; z <= tileZ + 1; z+=2)
		{
			tile = layer.GetTile(tileX, z);
			if (options.TileAllowed(tileX, z) && tile == null)
				continue;
			if (terrainType == TerrainType.none || (tile != null && tile.terrainType == terrainType))
				count++;
		}
		return count;
	}

	static bool TypeContains(MatchType mt, MatchType contains)
	{
		// True only when every bit is set: Left | Right needs both.
		return (mt & contains) == contains;
	}

	static bool TypeContainsAny(MatchType mt, params MatchType[] contains)
	{
		foreach (MatchType m in contains)
			if ((mt & m) != 0) return true;
		return false;
	}

	static MatchType CombineTypes(params MatchType[] combine)
	{
		MatchType combined = MatchType.None;
		foreach (MatchType mt in combine)
			combined |= mt;
		return combined;
	}

	static MatchType PickType(int value, MatchType negativeType, MatchType positiveType)
	{
		return value < 0 ? negativeType : positiveType;
	}

// meshset refers to the sets (positives, walls, ground, etc) that are loaded into the tilechooser script (from MapOptions)
// this function goes thru ceiling type matching only
	public static MeshSet PickMeshSet(int tileX, int tileZ, Map map, Layer layer) 
	{
		GetOptions();

		// ScanVertical writes into mt and returns it. ceilingType holds Top when the layer above
		// exists and its cell is filled or disallowed, and holds Bottom likewise for the layer
		// below.
		MatchType mt = MatchType.None;

		MatchType ceilingType = ScanVertical(ref mt, tileX, tileZ, layer, map, MatchType.Top, MatchType.Bottom);
		// neighbourType is this layer's eight-cell profile. The lower layer's profile stays None
		// when there is no lower layer.
		MatchType neighbourType = ScanNeighbours(MatchType.None, tileX, tileZ, layer);
		neighbourType = ScanAdjacent(neighbourType, tileX, tileZ, layer);

		Layer lowerLayer = map.GetLayer(layer.index - 1, false);
		Layer upperLayer = map.GetLayer(layer.index + 1, false);
		MatchType lowerNeighbourType = MatchType.None;

		if (lowerLayer != null)
		{
			lowerNeighbourType = ScanNeighbours(lowerNeighbourType, tileX, tileZ, lowerLayer);
			lowerNeighbourType = ScanAdjacent(lowerNeighbourType, tileX, tileZ, lowerLayer);
		}

		// if something is on top:
		if (TypeContains(ceilingType, MatchType.Top))
		{
			// if there is also something BELOW it, make an underwall
			int neighbourCount =  CountNeighbours(tileX, tileZ, layer, TerrainType.none);

			// Bottom is set only when there is a lower layer.
			if (TypeContains(ceilingType, MatchType.Bottom) && 
				CountNeighbours(tileX, tileZ, lowerLayer, TerrainType.none) != neighbourCount)
			{
				// Reached when both vertical neighbours are filled and the lower layer has a
				// different edge count, such as 2 below and 4 here.
				spb = "at bottom of wall";
				return options.wallTrimSet;
			}

			// upperLayer is non-null because Top is only set when that layer exists. Equal
			// eight-cell counts give a wall; unequal ones fall through.
			int upperSurroundCount = CountSurroundings(tileX, tileZ, upperLayer, TerrainType.none);
			int surroundCount = CountSurroundings(tileX, tileZ, layer, TerrainType.none);

			if (upperSurroundCount == surroundCount)
			{
				spb = "on top of something, with something above";
				return options.wallSet;
			}
		}

		if (TypeContains(ceilingType, MatchType.Bottom))
		{
			// True when both layers have the same number of filled edges, such as 3 and 3; the
			// cliff results need it.
			bool vertical = CountNeighbours(tileX, tileZ, lowerLayer, TerrainType.none) == CountNeighbours(tileX, tileZ, layer, TerrainType.none) ;
			// If the lower profile lacks a NeighboursFull bit, an edge open on both layers gives a
			// cliff, and otherwise ground.
			if (!TypeContains(lowerNeighbourType, MatchType.NeighboursFull))
			{
				if (SharedEdge(neighbourType, lowerNeighbourType, new MatchType[] { MatchType.Bottom, MatchType.Top, MatchType.Left, MatchType.Right }) && vertical)
				{
					spb = "on top of something, lower & current share edge";
					return options.cliffSet;
				}
				else
				{
					spb = "on top of something, lower & current do NOT share edge";
					return options.groundSet;
				}
			}
			else if (!TypeContains(lowerNeighbourType, MatchType.TopLeft|MatchType.TopRight|MatchType.BottomLeft|MatchType.BottomRight))
			{
				// With every NeighboursFull bit below but a diagonal missing, corners are compared
				// instead. When that test fails, a tile with something above still gets a cliff
				// and others get ground.
				if (SharedEdge(neighbourType, lowerNeighbourType, new MatchType[] {MatchType.BottomLeft, MatchType.BottomRight, MatchType.TopLeft, MatchType.TopRight}) && vertical)
				{
					spb = "on top of something, lower & current share corner";
					return options.cliffSet;
				}
				else
				{
					if (TypeContains(ceilingType, MatchType.Top))
					{
						spb = "on top & below of something, lower & current do NOT share corner";
						return options.cliffSet;
					}
					else
					{
						spb = "on top of something, lower & current do NOT share corner";
						return options.groundSet;
					}
				}
			}
		}

		// ITS the only one
		if (TypeContains(ceilingType, MatchType.Top) && !TypeContains(ceilingType, MatchType.Bottom))
		{
			return options.wallSet;
		}
		else if (TypeContains(ceilingType, MatchType.Top) || !TypeContains(ceilingType, MatchType.Bottom))
		{
			// Top and Bottom are both set or both clear here. Layer 0 gives a cliff and other
			// layers a wall.
			spb = "on bottom layer";
			if (layer.index == 0)
			{
				return options.cliffSet;
			}
			else
				return options.wallSet;
		}

		// Only Bottom without Top gets here, when the lower profile holds every NeighboursFull bit
		// and all four diagonals.
		spb = "no match, default";
		return options.groundSet;
	}

	// the oldest function of them all...
	private static TileType PickTileTypeBasedOnMatchType(MatchType profile, MeshSet meshSet)
	{
		// Branches are tried in order and the first match wins. A profile missing every inner
		// case, such as Left | Right with no Top, Bottom or corner, stays Mid.
		TileType tileType = TileType.Mid;
		if (TypeContains(profile, MatchType.NeighboursFull))
		{
			// All gives Mid. Otherwise each triple of diagonals names the corner it leaves out:
			// TopLeft, TopRight and BottomLeft give InnerBottomRight.
			if ((profile & MatchType.All) == MatchType.All)
			{
				tileType = TileType.Mid;
			}
			else if (TypeContains(profile, MatchType.TopLeft | MatchType.TopRight | MatchType.BottomLeft))
			{
				tileType = TileType.InnerBottomRight;
			}
			else if (TypeContains(profile, MatchType.TopLeft | MatchType.BottomLeft | MatchType.BottomRight))
			{
				tileType = TileType.InnerTopRight;
			}
			else if (TypeContains(profile, MatchType.TopRight | MatchType.BottomLeft | MatchType.BottomRight))
			{
				tileType = TileType.InnerTopLeft;
			}
			else if (TypeContains(profile, MatchType.TopLeft | MatchType.TopRight | MatchType.BottomRight))
			{
				tileType = TileType.InnerBottomLeft;
			}
		}
		else if (TypeContains(profile, MatchType.Left | MatchType.Right))
		{
			// For example, Left | Right | Top | TopRight without TopLeft or Bottom gives
			// BottomLeft. With both top corners, or with Bottom, it gives Bottom.
			if (TypeContains(profile, MatchType.Top))
			{
				if (!TypeContains(profile, MatchType.TopLeft) && !TypeContains(profile, MatchType.Bottom))
					tileType = TileType.BottomLeft;
				else if (!TypeContains(profile, MatchType.TopRight) && !TypeContains(profile, MatchType.Bottom))
					tileType = TileType.BottomRight;
				else
					tileType = TileType.Bottom;
			}
			else if (TypeContains(profile, MatchType.Bottom))
			{
				if (!TypeContains(profile, MatchType.BottomLeft) && !TypeContains(profile, MatchType.Top))
					tileType = TileType.TopLeft;
				else if (!TypeContains(profile, MatchType.BottomRight) && !TypeContains(profile, MatchType.Top))
					tileType = TileType.TopRight;
				else
					tileType = TileType.Top;
			}
		}
		else if (TypeContains(profile, MatchType.Top | MatchType.Bottom))
		{
			// Same pattern with the axes swapped: Top | Bottom | Left without BottomLeft or Right
			// gives BottomRight.
			if (TypeContains(profile, MatchType.Left))
			{
				if (!TypeContains(profile, MatchType.BottomLeft) && !TypeContains(profile, MatchType.Right))
					tileType = TileType.BottomRight;
				else if (!TypeContains(profile, MatchType.TopLeft) && !TypeContains(profile, MatchType.Right))
					tileType = TileType.TopRight;
				else
					tileType = TileType.Right;
			}
			else if (TypeContains(profile, MatchType.Right))
			{
				if (!TypeContains(profile, MatchType.BottomRight) && !TypeContains(profile, MatchType.Left))
					tileType = TileType.BottomLeft;
				else if (!TypeContains(profile, MatchType.TopRight) && !TypeContains(profile, MatchType.Left))
					tileType = TileType.TopLeft;
				else
					tileType = TileType.Left;
			}
		}
		else if (TypeContains(profile, MatchType.Left | MatchType.Top | MatchType.TopLeft))
		{
			// Only one side of each axis can remain here, so an edge pair with its shared corner
			// picks a corner type: Left, Top and TopLeft give BottomRight.
			tileType = TileType.BottomRight;
		}
		else if (TypeContains(profile, MatchType.Right | MatchType.Top | MatchType.TopRight))
		{
			tileType = TileType.BottomLeft;
		}
		else if (TypeContains(profile, MatchType.Left | MatchType.Bottom | MatchType.BottomLeft))
		{
			tileType = TileType.TopRight;
		}
		else if (TypeContains(profile, MatchType.Right | MatchType.Bottom | MatchType.BottomRight))
		{
			tileType = TileType.TopLeft;
		}

		return tileType;
	}
}
