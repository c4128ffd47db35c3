/*
 * Checks a tile map end to end: brush painting shapes tiles from their neighbours and layers,
 * removal purges and cascades, out-of-range cells are refused, layers are tinted, snapped, nudged,
 * cropped and reloaded, placeables fill footprints, and visible tiles merge into one mesh. Each
 * test gets a freshly made and initialized map plus the named options object it reads, so setting
 * lockToGround or tileSize here changes how the map behaves. Paint chooses a layer before painting
 * around (5,5), which matters because choosing a layer adds or drops layers.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests : GameTest
{
	readonly Map map;
	readonly MapOptions options;

	public MapTests()
	{
		map = new GameObject("Map").AddComponent<Map>();
		map.Initialize();
		options = MapOptions.GetOptions("default");
	}

	void Paint(int layer, int reach = 1)
	{
		map.SetLayer(layer);
		map.AddTilesAt(5, 5, layer, reach);
	}

	/// <summary>
	/// Layers hold columns of cells; null cells and objects that are not Tile, such as placeables,
	/// are left out of the count.
	/// </summary>
	int Count(int layer) { return map.layers[layer].tiles.Sum(c => c.Count(o => o is Tile)); }

	[Fact]
	public void BrushShapesTilesByNeighboursAndLayersAndRefreshesInPlace()
	{
		// Reach 1 paints the 3 by 3 block from (4,4) to (6,6). The centre has neighbours on all
		// sides, so it is Mid; (4,6) is one left and one up in z, so it is TopLeft. Tiles sit at
		// cell + 0.5 on x and z, at y 0 on layer 0.
		map.AddTilesAt(5, 5, 0, 1);
		Assert.Equal(TileType.Mid, map.GetTile(5, 5, 0).tileType);
		Tile corner = map.GetTile(4, 6, 0);
		Assert.Equal(TileType.TopLeft, corner.tileType);
		Assert.Equal("cliff", corner.meshSet.setName);
		Assert.Equal(new Vector3(4.5f, 0, 6.5f), corner.transform.position);

		// A layer on top turns the ground beneath into wall and tops itself with ground.
		Paint(1);
		Assert.Equal("wall", map.GetTile(5, 5, 0).meshSet.setName);
		Assert.Equal("ground", map.GetTile(5, 5, 1).meshSet.setName);
		// The upper layer's own rim keeps the cliff set; only its fully surrounded centre is
		// topped with ground.
		Assert.Equal("cliff", map.GetTile(4, 5, 1).meshSet.setName);

		// Refreshing swaps each tile for a new one of the same kind in the same cell.
		Tile old = map.GetTile(4, 6, 0);
		map.RefreshTile(4, 6, 0, false);
		map.RefreshAllTiles();
		Tile fresh = map.GetTile(4, 6, 0);
		// A destroyed UnityEngine.Object compares as false, so the old tile was destroyed and not
		// just moved.
		Assert.False(old);
		Assert.Equal(TileType.TopLeft, fresh.tileType);
		Assert.Equal(new Vector3(4.5f, 0, 6.5f), fresh.transform.position);
		// Nine children after two refreshes shows that each replaced tile leaves the hierarchy and
		// nothing is duplicated.
		Assert.Equal(9, map.layers[0].transform.childCount);
		Assert.Empty(map.layers[0].replacements);
		Tile swapped = map.layers[0].ReplaceTile(fresh, fresh.meshSet, TileType.Mid);
		Assert.True(swapped.isReplacement);
		Assert.Contains(swapped, map.layers[0].replacements);
		// Painting over the block again leaves the replacement's Mid shape in (4,6) instead of
		// reshaping it back to TopLeft.
		map.AddTilesAt(5, 5, 0, 1);
		Assert.Equal(TileType.Mid, map.GetTile(4, 6, 0).tileType);
		// No object only clears the cell.
		map.layers[0].AddTile(5, 5, null);
		Assert.Null(map.GetTile(5, 5, 0));
	}

	[Fact]
	public void RemovingPurgesFloatersAndCascadesUp()
	{
		Paint(0);
		Paint(1);
		// Reach 0 removes only (4,5) on layer 0. The tile above it is removed too, and each layer
		// is left with the 2 by 3 block from x 5 to 6.
		map.RemoveTileArea(4, 5, 0, 0);
		// (4,4) and (4,6) are left with one neighbour each, so they go too, on both layers.
		for (int z = 4; z <= 6; z++)
			Assert.Null(map.GetTile(4, z, 0) ?? map.GetTile(4, z, 1));
		Assert.Equal(6, Count(0));
		Assert.Equal(6, Count(1));
		// With column 4 gone, (5,5) has no left neighbour, so it becomes an edge tile.
		Assert.Equal(TileType.Left, map.GetTile(5, 5, 0).tileType);
		Assert.Equal(6, map.layers[0].transform.childCount);

		map.RemoveTileArea(5, 5, 1, 0);
		// Removing one centre cell on layer 1 leaves no tile on either layer.
		Assert.Equal(0, Count(0) + Count(1));
	}

	[Fact]
	public void EdgesCountAsFilledAndCellsAreRefused()
	{
		// At the corner only (0,0) to (1,1) lie inside the map, so 4 tiles are made. (0,0) is
		// still Mid because the map edge counts as a filled neighbour.
		map.AddTilesAt(0, 0, 0, 1);
		Assert.Equal(TileType.Mid, map.GetTile(0, 0, 0).tileType);
		Assert.Equal(TileType.TopRight, map.GetTile(1, 1, 0).tileType);
		Assert.Equal(4, Count(0));

		// After resizing to 6 by 6, x and z 5 are the far edge. The 4 new tiles bring the count to
		// 8, and (5,5) is Mid for the same edge reason.
		map.Resize(6, 6);
		map.AddTilesAt(5, 5, 0, 1);
		Assert.Equal(TileType.Mid, map.GetTile(5, 5, 0).tileType);
		Assert.Equal(6, map.layers[0].width);
		Assert.Equal(8, Count(0));

		map.AddTilesAt(6, 3, 0, 0);
		// x 6 lies past a width of 6 and x −1 lies before 0. Neither call adds a tile, even the
		// one whose reach of 1 would cover x 0.
		map.AddTilesAt(-1, 3, 0, 1);
		Assert.Equal(8, Count(0));

		// With lockToGround a cell needs ground below the active layer; without it the column fills down.
		map.SetLayer(3);
		// Column (2,3) has nothing on layer 0, so the locked brush places nothing on layer 3 or
		// fills anything below it.
		map.AddTilesAt(2, 3, 3, 0);
		Assert.Equal(0, Count(3) + Count(2) + Count(1));
		options.lockToGround = false;
		map.AddTilesAt(2, 3, 3, 0);
		Assert.NotNull(map.GetTile(2, 3, 3));
		Assert.NotNull(map.GetTile(2, 3, 1));
		Assert.NotNull(map.GetTile(2, 3, 0));
	}

	[Fact]
	public void LayersTintResizeNudgeReloadAndSnap()
	{
		// Layer 1 sits one tile height above layer 0, which is 0.5 with these options.
		Assert.Equal(new Vector3(0, 0.5f, 0), map.AddLayer().transform.localPosition);
		// Asking for a missing layer adds the layers up to it.
		Assert.Equal(3, map.GetLayer(3, true).index);
		Assert.Equal(4, map.layers.Count);
		Assert.Null(map.GetLayer(7));
		// Choosing a layer drops the empty ones above it and adds those up to it.
		Paint(0);
		Assert.Single(map.layers);
		Paint(1);
		Assert.Equal(2, map.layers.Count);
		Assert.Same(map.layers[1], map.activeLayer);

		// The editor-open flag is static, so the finally block resets it and the rest of this test
		// and later tests see normal materials.
		GEN.mapEditorIsOpen = true;
		try
		{
			map.SetLayer(0);
			// With layer 0 active, its tiles use the active material and tiles on higher layers
			// use the higher one, tinted with the higher colour.
			Assert.Same(options.activeMaterial, map.GetTile(5, 5, 0).GetComponent<MeshRenderer>().sharedMaterial);
			Assert.Same(options.higherMaterial, map.GetTile(5, 5, 1).GetComponent<MeshRenderer>().sharedMaterial);
			Assert.Equal(options.higherColor, options.higherMaterial.color);
			map.SetLayer(1);
			Assert.Same(options.lowerMaterial, map.GetTile(5, 5, 0).GetComponent<MeshRenderer>().sharedMaterial);
		}
		finally { GEN.mapEditorIsOpen = false; }
		map.ResetAllLayerMaterials();
		Assert.Equal("tile", map.GetTile(5, 5, 0).GetComponent<MeshRenderer>().sharedMaterial.name);

		Tile tile = map.GetTile(5, 5, 1);
		// A downward lookup from above returns the highest tile in that column; column x 2 was
		// never painted, so it returns null.
		Assert.Same(tile, map.GetTileBelow(new Vector3(5.5f, 3, 5.5f)));
		Assert.Null(map.GetTileBelow(new Vector3(2.5f, 3, 5.5f)));
		// Snapping floors each axis: x −0.2 becomes −1, z 3.9 becomes 3, and y 0.7 becomes 0.5, a
		// whole multiple of the tile height.
		Assert.Equal(new Vector3(-1, 0.5f, 3), map.SnapToGrid(new Vector3(-0.2f, 0.7f, 3.9f)));
		// 5.2 and 4.9 floor to cell (5,4), and y 0.6 divided by the 0.5 height floors to layer 1.
		// With true, the world point is the cell centre, and y is 0.5 plus half a tile height,
		// 0.75.
		TileCoords tc = map.SnapToTileCoords(new Vector3(5.2f, 0.6f, 4.9f), true);
		Assert.Equal((5, 4, 1), (tc.x, tc.z, tc.layer.index));
		Assert.Equal(new Vector3(5.5f, 0.75f, 4.5f), map.CoordsToWorld(tc, true));

		// The layer's tile array is emptied while the tile objects stay as children, so reloading
		// must rebuild the array from those children.
		map.layers[1].tiles.Clear();
		map.ReloadLayers();
		Assert.Same(tile, map.GetTile(5, 5, 1));

		// The tiles span cells 4 to 6 on x and z. A width of 6 cuts column 6, while 7 by 7 keeps
		// everything.
		Assert.True(map.WillCropHaveLoss(6, 40));
		Assert.False(map.WillCropHaveLoss(7, 7));
		// An x shift of 33 puts the last column at 39, but 34 pushes it past the far edge. A z
		// shift of −5 would move row 4 to −1, and a y shift of −1 would sink layer 0.
		Assert.False(map.WillNudgeHaveLoss(33, 0, -4));
		Assert.True(map.WillNudgeHaveLoss(34, 0, 0));
		Assert.True(map.WillNudgeHaveLoss(0, 0, -5));
		Assert.True(map.WillNudgeHaveLoss(0, -1, 0));
		// Every tile moves by +1 on x and +2 on z, so the block now covers x 5 to 7 and z 6 to 8,
		// and all 18 tiles survive.
		map.Nudge(1, 0, 2);
		Assert.Equal(new Vector3(6.5f, 0.5f, 7.5f), map.GetTile(6, 7, 1).transform.position);
		Assert.Null(map.GetTile(5, 5, 1) ?? map.GetTile(4, 4, 0));
		Assert.Equal(18, Count(0) + Count(1));
		// Raising inserts a bottom layer filled with copies of the old bottom one.
		map.Nudge(0, 1, 0);
		Assert.Equal(3, map.layers.Count);
		Assert.Equal(new Vector3(6.5f, 1, 7.5f), map.GetTile(6, 7, 2).transform.position);
		Assert.Equal(9, Count(0));

		// Layer 1 now covers x 5 to 7 and z 6 to 8. A width of 7 keeps x 5 and 6, a depth of 8
		// keeps z 6 and 7, which leaves 2 × 2 = 4 tiles, and the cut tiles are destroyed as
		// children too.
		map.Resize(7, 8);
		Assert.Equal((7, 8), (map.layers[1].width, map.layers[1].depth));
		Assert.Equal(4, Count(1));
		Assert.Equal(4, map.layers[1].transform.childCount);
	}

	[Fact]
	public void ReloadRebuildsAMissingLayerFallsBackToTheBottomOneAndDropsEachForbiddenTile()
	{
		map.AddTilesAt(5, 5, 0, 1);
		map.AddLayer();
		// With a null layer slot and no active layer, reload has to recreate layer 1 and choose a
		// fallback active layer.
		map.layers[1] = null;
		map.activeLayer = null;
		// The tiles cover x 4 to 6. With maxX 6, column 6 is dropped on reload, so 6 of the 9
		// tiles remain, and their objects go as well.
		map.maxX = 6;
		map.ReloadLayers();
		Assert.Same(map.layers[0], map.activeLayer);
		Assert.True(map.layers[1]);
		Assert.Equal(6, Count(0));
		Assert.Equal(6, map.layers[0].transform.childCount);
	}

	[Fact]
	public void LayersStackByTileHeightAndACopiedMapLoadsItsOptions()
	{
		// Refreshing the border on a copy of the map must not fail. With a tile size of 1, the
		// layer added by raising sits 1 unit up, not 0.5.
		Object.Instantiate(map).RefreshBorder();
		options.tileSize = Vector3.one;
		map.Nudge(0, 1, 0);
		Assert.Equal(Vector3.up, map.layers[1].transform.localPosition);
	}

	[Fact]
	public void PlaceableFillsItsFootprintAndIsRemovedFromEveryCell()
	{
		map.AddTilesAt(5, 5, 0, 1);
		GameObject bench = new GameObject("Bench");
		// A footprint two cells wide in x and one deep comes from the scaled unit tile mesh; the
		// settings record an anchor offset of (1,0).
		bench.transform.localScale = new Vector3(2, 1, 1);
		bench.AddComponent<MeshFilter>().sharedMesh = Resources.Load<GameObject>("Tiles/Tile").GetComponent<MeshFilter>().sharedMesh;
		bench.AddComponent<MeshCollider>();
		Placeable p = bench.AddComponent<Placeable>();
		p.GetUID().GenerateID();
		PSettings settings = p.CreateSettings();
		Assert.Equal(p.GetComponent<UniqueID>().value, settings.uid);
		Assert.NotEmpty(settings.uid);
		Assert.Equal((2, 1), (settings.width, settings.depth));
		Assert.Equal(new Vector2(1, 0), settings.center);
		// A second call returns the settings object made by the first.
		Assert.Same(settings, p.CreateSettings());

		Vector3 at = new Vector3(5.5f, 0.5f, 5.5f);
		map.AddPlaceable(p, at, Quaternion.identity, 1);
		map.FillSpots(settings, p, at, Quaternion.identity, map.layers[1]);
		Layer layer = map.layers[1];
		// With the (1,0) offset, the footprint anchored at (5,5) covers x 4 and 5 and leaves x 3
		// and 6 free.
		Assert.Equal(new[] { false, true, true, false }, Enumerable.Range(3, 4).Select(x => layer.GetObject(x, 5) == p));
		Assert.Equal(at, p.transform.position);
		Assert.Same(layer.transform, p.transform.parent);
		// Enlarging to 2 by 2 and filling again also claims row z 6.
		settings.SetSize(2, 2);
		map.FillSpots(settings, p, at, Quaternion.identity, layer);
		Assert.Same(p, layer.GetObject(5, 6));

		p.GenerateBoxCollision();
		// The collider swap finishes only after a frame has passed. The box takes the mesh's unit
		// size in local space.
		Frames(1);
		Assert.Null(bench.GetComponent<MeshCollider>());
		Assert.Equal(Vector3.one, bench.GetComponent<BoxCollider>().size);

		// Every claimed cell is cleared and the placeable itself is destroyed.
		map.RemovePlaceable(p);
		Assert.Null(layer.GetObject(4, 5) ?? layer.GetObject(5, 5));
		Assert.False(p);
	}

	[Fact]
	public void SettingsResizeGuessAndDisplayIndexWraps()
	{
		PSettings s = ScriptableObject.CreateInstance<PSettings>();
		// The filled grid is jagged, width arrays each of depth bools, and new cells start filled.
		s.SetSize(3, 2);
		Assert.Equal((3, 2), (s.filledTiles.Length, s.filledTiles[2].Length));
		Assert.True(s.filledTiles[0][0]);
		Assert.True(s.hasDimension());
		// Bounds 2 by 1 by 1 under an unscaled transform give a 2 by 1 footprint.
		s.GuessFilledTileSettings(new UnityEngine.Bounds(Vector3.zero, new Vector3(2, 1, 1)), new GameObject().transform);
		Assert.Equal((2, 1, 2), (s.width, s.depth, s.filledTiles.Length));
		// Sizes below 1 are raised to 1, so (0, −2) becomes 1 by 1.
		s.Resize(0, -2);
		Assert.Equal((1, 1, 1), (s.width, s.depth, s.filledTiles.Length));
		Transform turned = new GameObject().transform;
		turned.localScale = new Vector3(2.4f, 1, 1.6f);
		// The transform's scale is applied to unit bounds and rounded, so 2.4 and 1.6 both give 2.
		s.GuessFilledTileSettings(new UnityEngine.Bounds(Vector3.zero, Vector3.one), turned);
		Assert.Equal((2, 2), (s.width, s.depth));

		PSet set = ScriptableObject.CreateInstance<PSet>();
		set.Initialize("trees", new GameObject[3]);
		// The index wraps over the three prefabs: 0 − 1 gives 2, 2 + 1 gives 0, and −4 wraps to 2.
		set.IncrementDisplayIndex(-1);
		Assert.Equal(2, set.displayIndex);
		set.IncrementDisplayIndex(1);
		Assert.Equal(0, set.displayIndex);
		set.SetDisplayIndex(-4);
		Assert.Equal(2, set.displayIndex);
	}

	[Fact]
	public void MergeWeldsVisibleTilesIntoOneMesh()
	{
		// Three stacked 3 by 3 layers give 27 tiles.
		for (int l = 0; l < 3; l++) Paint(l);
		MapMerger.objectName = "Merged";
		MapMerger.Merge(map);
		Mesh mesh = GameObject.Find("Merged").GetComponent<MeshFilter>().sharedMesh;
		// 4 by 4 corners at 4 heights; the middle layer's centre tile is enclosed and skipped.
		Assert.Equal(64, mesh.vertexCount);
		// Each visible tile adds 36 indices, 12 triangles. 26 tiles are drawn, and the 64 shared
		// corner vertices mean every index is below 64.
		Assert.Equal(26 * 36, mesh.triangles.Length);
		Assert.All(mesh.triangles, i => Assert.InRange(i, 0, 63));
		// Three cells on x and z and three layers of 0.5 in height.
		Assert.Equal(new Vector3(3, 1.5f, 3), mesh.bounds.size);
	}
}
