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
		map.SetLayer(1);
		map.AddTilesAt(5, 5, 1, 0);
		o.WriteLine("layers " + map.layers.Count + " active " + map.activeLayer.index);
		o.WriteLine("crop loss 6,6 " + map.WillCropHaveLoss(6, 6) + " 7,7 " + map.WillCropHaveLoss(7, 7) + " 5,40 " + map.WillCropHaveLoss(5, 40));
		o.WriteLine("nudge loss " + map.WillNudgeHaveLoss(33, 0, 0) + map.WillNudgeHaveLoss(34, 0, 0) + map.WillNudgeHaveLoss(0, 0, -4) + map.WillNudgeHaveLoss(0, 0, -5) + map.WillNudgeHaveLoss(0, -1, 0));
		map.Nudge(1, 0, 2);
		Dump(map);
		map.Nudge(0, 1, 0);
		o.WriteLine("layers " + map.layers.Count + " active " + map.activeLayer.index);
		Dump(map);
		map.Nudge(0, -1, 0);
		o.WriteLine("layers " + map.layers.Count + " active " + map.activeLayer.index);
		Dump(map);
	}
}
