using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests : GameTest
{
	readonly Map map;

	public MapTests()
	{
		map = new GameObject("Map").AddComponent<Map>();
		map.Initialize();
	}

	[Fact]
	public void BrushShapesTilesByTheirNeighbours()
	{
		map.AddTilesAt(5, 5, 0, 1);
		Tile mid = map.GetTile(5, 5, 0), corner = map.GetTile(4, 6, 0);
		Assert.Equal(TileType.Mid, mid.tileType);
		Assert.Equal(TileType.TopLeft, corner.tileType);
		Assert.Equal("cliff", corner.meshSet.setName);
	}
}
