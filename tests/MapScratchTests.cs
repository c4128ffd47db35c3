using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class MapScratchTests : GameTest
{
	readonly ITestOutputHelper o;
	public MapScratchTests(ITestOutputHelper o) { this.o = o; }
	void Dump(Map map)
	{
		foreach (Layer l in map.layers)
		{
			o.WriteLine("Layer " + l.index + " w" + l.width + " d" + l.depth + " children " + l.transform.childCount + " pos " + l.transform.position);
			for (int z = Math.Min(l.depth, 12) - 1; z >= 0; z--)
			{
				string s = "";
				for (int x = 0; x < Math.Min(l.width, 12); x++)
				{
					Tile t = l.GetTile(x, z);
					s += t == null ? " .... " : " " + t.meshSet.setName.Substring(0, 2) + ((int)t.tileType).ToString("00") + (t.isReplacement ? "R" : " ");
				}
				o.WriteLine(s);
			}
		}
	}
	[Fact]
	public void Explore()
	{
		Map map = new GameObject("Map").AddComponent<Map>();
		map.Initialize();
		map.AddTilesAt(5, 5, 0, 1);
		Dump(map);
		map.SetLayer(1);
		o.WriteLine("layers " + map.layers.Count);
		map.AddTilesAt(5, 5, 1, 1);
		Dump(map);
		map.SetLayer(3);
		o.WriteLine("layers " + map.layers.Count);
		map.AddTilesAt(5, 5, 3, 0);
		Dump(map);
		try { map.RefreshTile(5, 5, 0, false); o.WriteLine("refresh ok"); } catch (Exception e) { o.WriteLine(e.ToString()); }
		try { map.RefreshAllTiles(); o.WriteLine("refreshall ok"); } catch (Exception e) { o.WriteLine(e.ToString()); }
		Dump(map);
		map.RemoveTileArea(4, 5, 0, 0);
		Dump(map);
	}
}
