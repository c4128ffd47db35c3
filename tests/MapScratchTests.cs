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
		MapMerger.objectName = "Merged map";
		try { MapMerger.Merge(map); } catch (Exception e) { o.WriteLine(e.ToString()); }
		GameObject g = GameObject.Find("Merged map");
		o.WriteLine("merged " + (g == null ? "none" : g.GetComponent<MeshFilter>().sharedMesh.vertexCount + " tris " + g.GetComponent<MeshFilter>().sharedMesh.triangles.Length + " max " + g.GetComponent<MeshFilter>().sharedMesh.triangles.Max()));
		Mesh cube = Resources.Load<GameObject>("Tiles/Tile").GetComponent<MeshFilter>().sharedMesh;
		GameObject pg = new GameObject("Bench");
		pg.transform.localScale = new Vector3(2, 1, 1);
		pg.AddComponent<MeshFilter>().sharedMesh = cube;
		Placeable p = pg.AddComponent<Placeable>();
		PSettings st = p.CreateSettings();
		o.WriteLine("settings " + st.width + "x" + st.depth + " center " + st.center + " uid '" + st.uid + "' filled " + st.filledTiles.Length + "," + st.filledTiles[0].Length);
		map.AddPlaceable(p, new Vector3(5.5f, 0, 5.5f), Quaternion.identity, 0);
		map.FillSpots(st, p, new Vector3(5.5f, 0, 5.5f), Quaternion.identity, map.layers[0]);
		Dump(map);
		for (int x = 3; x < 8; x++) o.WriteLine(x + ": " + (map.layers[0].GetObject(x, 5) == p));
		o.WriteLine("pos " + p.transform.position + " coords " + p.coords.x + "," + p.coords.z);
		map.RemovePlaceable(p);
		for (int x = 3; x < 8; x++) o.WriteLine(x + ": " + map.layers[0].GetObject(x, 5));
	}
}
