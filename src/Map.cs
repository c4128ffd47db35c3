/*
 * Keeps a vertical stack of Layer objects as child GameObjects, each raised by tileSize.y times
 * its index, and converts world positions to tile coordinates on them. Brush edits such as
 * AddTilesAt and RemoveTileArea change one layer, spread to the layers above and below, and then
 * re-pick nearby tile meshes through TilePicker so that edges match. Most methods call GetOptions
 * first to load the active MapOptions, whose tileSize drives all grid maths. A few read options
 * directly and rely on an earlier call having set it. After edits, layer materials are set again
 * so the active layer looks different from the layers above and below it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]

public class Map : MonoBehaviour
{
	/// <summary>
	/// Layer that edits without an explicit index go to. Its index decides which layers get the
	/// "above" or "below" material.
	/// </summary>
	public Layer activeLayer;

	/// <summary>
	/// Cached settings. Null until GetOptions runs, and replaced when its label no longer matches
	/// MapOptions.activeOptions.
	/// </summary>
	MapOptions options;
	public List<Layer> layers = new List<Layer>();

	/// <summary>
	/// Set by ReloadLayers. Nudge reloads once while this is false.
	/// </summary>
	bool layersReloaded;

	/// <summary>
	/// Shared scratch coordinates that SnapToTileCoords(Vector3, bool) returns. A later call
	/// overwrites them unless createNew was passed.
	/// </summary>
	TileCoords storeTC;

	public bool updateMaterials = true;

	/// <summary>
	/// Recorded by Resize. Nothing in this class reads these bounds back.
	/// </summary>
	public int maxX = 40;
	public int maxZ = 40;

	void Start ()
	{
	}

	/// <summary>
	/// Returns the Map already in the scene. Only in edit mode, when none exists, does it build a
	/// GameObject named "Map" and initialise it. In play mode with no Map it returns null.
	/// </summary>
	static public Map GetMap ()
	{
	    Map m = FindObjectOfType<Map>();
	    if (m == null && !Application.isPlaying)
	    {
	        GameObject g = new GameObject();
	        g.name = "Map";
	        m = g.AddComponent<Map>();
	        m.Initialize();
	    }
	    return m;
	}

	#region Map Initialization, Generation and Reload Functions

	public void ValidateTC (bool forceNew = false)
	{
	    if (storeTC == null || forceNew)
	        storeTC = ScriptableObject.CreateInstance<TileCoords>();
	}

	/// <summary>
	/// AddLayer loads options before activeLayer is set, so the GetOptions call below only reloads
	/// if the active label has changed since then.
	/// </summary>
	public void Initialize ()
	{
	    activeLayer = AddLayer();

	    ValidateTC(true);

	    GetOptions(false);
	    options.UpdateLayerMaterials();
	}

	/// <summary>
	/// Stops at the first layer that reports a loss. With no layers the result is false.
	/// </summary>
	public bool WillCropHaveLoss (int newSizeX, int newSizeZ)
	{
	    foreach (Layer l in layers)
	    {
	        if(l.WillCropHaveLoss(newSizeX, newSizeZ))
	            return true;
	    }

	    return false;
	}

	/// <summary>
	/// Loss is not checked here; WillCropHaveLoss answers that question for the same sizes.
	/// </summary>
	public void Resize (int sx, int sz)
	{
	    maxX = sx;
	    maxZ = sz;

	    foreach (Layer l in layers)
	    {
	        l.Resize(sx, sz);
	    }
	}

	/// <summary>
	/// Reloads when options is null, when forced, or when its label differs from
	/// MapOptions.activeOptions. Map materials are refreshed only once an active layer exists.
	/// </summary>
	public void GetOptions (bool forceChange = false)
	{
	    if (options == null || forceChange)
	    {
	        options = MapOptions.GetOptions(MapOptions.activeOptions);

	        if (activeLayer != null)
	        {
	            options.UpdateLayerMaterials();
	            UpdateLayerMaterials();
	        }
	    }
	    else
	    {
	        if (options.label != MapOptions.activeOptions)
	        {
	            options = MapOptions.GetOptions(MapOptions.activeOptions);

	            if (activeLayer != null) {
	                options.UpdateLayerMaterials();
	                UpdateLayerMaterials();
	            }
	        }
	    }
	}

	/// <summary>
	/// Makes sure at least one layer exists, rebuilds null entries, and picks the first layer as
	/// active if none is set. It then reloads each layer's objects and gives every layer the
	/// active, above or below material.
	/// </summary>
	public void ReloadLayers (bool onlyIfEmpty = false)
	{
	    if (layers.Count == 0)
	        Initialize();

	    for (int index = 0; index < layers.Count; index ++)
	    {
	        // Unity's == treats a destroyed component as null, so an entry whose GameObject was
	        // deleted is rebuilt as an empty layer at the same index.
	        if (layers[index] == null)
	            ReplaceLayer(index);
	        Layer l = layers[index];

	        if (activeLayer == null)
	            activeLayer = l;

	        l.ReloadObjects(onlyIfEmpty);

	        //All except active layer have shader treatment
	        if (l == activeLayer) {
	            activeLayer.SetAsActiveMaterial();
	        }
	        else {
	            l.UpdateLayerMaterial(l.index > activeLayer.index);
	        }
	    }

	    layersReloaded = true;
	}


	#endregion

	#region Tools, Convenience and Helper Functions

	/// <summary>
	/// Floors each axis to a multiple of tileSize, so negative values round down rather than toward
	/// zero. Example with tileSize (2,1,2): (3.5, 0.4, -0.5) becomes (2, 0, -2).
	/// </summary>
	public Vector3 SnapToGrid (Vector3 p)
	{
	    GetOptions(false);

	    p = new Vector3(Mathf.Floor(p.x / options.tileSize.x) * options.tileSize.x,
	            Mathf.Floor(p.y / options.tileSize.y) * options.tileSize.y,
	            Mathf.Floor(p.z / options.tileSize.z) * options.tileSize.z);

	    return p;
	}

	/// <summary>
	/// When createNew is true, storeTC is swapped for a fresh instance, so the returned object is
	/// no longer shared scratch. Otherwise the next call overwrites it.
	/// </summary>
	public TileCoords SnapToTileCoords (Vector3 p, bool createNew = false)
	{
	    ValidateTC();
	    TileCoords tc = storeTC;

	    ValidateTC(createNew);
	    return SnapToTileCoords(p, tc);
	}

	public Vector3 SnapToTileCenter (Vector3 p)
	{
	    // SnapToGrid is evaluated first and loads options, so tileSize is available when the
	    // half-tile offset is added.
	    return SnapToGrid(p) + options.tileSize * 0.5f;
	}

	/// <summary>
	/// The layer is the nearest existing one at or below the height cell. Example with tileSize.y
	/// 1, p.y 5.3 and three layers: tileY is 5, and GetNearestLayer tries 5, 4 and 3 before
	/// returning layer 2.
	/// </summary>
	public TileCoords SnapToTileCoords (Vector3 p, TileCoords storeIn)
	{
	    GetOptions(false);

	    TileCoords tc = storeIn;
	    int tileY = Mathf.FloorToInt(p.y / options.tileSize.y);
	    tc.layer = GetNearestLayer(tileY);
	    tc.x = Mathf.FloorToInt(p.x / options.tileSize.x);
	    tc.z = Mathf.FloorToInt(p.z / options.tileSize.z);

	    return tc;
	}

	public MapObject GetObject (TileCoords tileCoords)
	{
	    return tileCoords.layer.GetObject(tileCoords.x, tileCoords.z);
	}

	public Tile GetTile (TileCoords tileCoords)
	{
	    return tileCoords.layer.GetTile(tileCoords.x,tileCoords.z);
	}

	/// <summary>
	/// Does not create layers; an index outside the list gives null.
	/// </summary>
	public Tile GetTile (int tileX, int tileZ, int layer)
	{
	    Layer l = GetLayer(layer, false);
	    if (l != null)
	        return l.GetTile(tileX, tileZ);
	    else
	        return null;
	}

	/// <summary>
	/// If the vertical offset lands outside the existing layers, the lookup falls back to the
	/// original layer at the shifted x and z.
	/// </summary>
	public MapObject GetRelativeObject (TileCoords coords, int relativeX, int relativeY, int relativeZ)
	{
	    Layer layer = GetLayer(coords.layer.index + relativeY, false);
	    if (layer != null)
	        return layer.GetObject(coords.x + relativeX, coords.z + relativeZ);
	    else
	        return coords.layer.GetObject(coords.x + relativeX, coords.z + relativeZ);
	}

	/// <summary>
	/// Missing layers above are created. A resulting negative index makes GetLayer return null, so
	/// storeIn.layer becomes null.
	/// </summary>
	public TileCoords GetRelativeCoords (TileCoords coords, int relativeX, int relativeY, int relativeZ, TileCoords storeIn)
	{
	    Layer layer = GetLayer(coords.layer.index + relativeY, true);
	    storeIn.layer = layer;
	    storeIn.x = coords.x + relativeX;
	    storeIn.z = coords.z + relativeZ;

	    return storeIn;
	}

	public Tile GetTileBelow (Vector3 position)
	{
	    RaycastHit hit;
	    // Casts straight down for up to 100 units and hits only colliders on the physics layer
	    // named "Tile".
	    if (Physics.Raycast(position, -Vector3.up, out hit, 100.0f, 1 << LayerMask.NameToLayer("Tile")))
	    {
	        return hit.transform.GetComponent<Tile>();
	    }
	    return null;
	}

	/// <summary>
	/// The x and z steps come from options.tileSize_x and options.tileSize_z, while the height is
	/// the layer transform's world y. Options must already be loaded.
	/// </summary>
	public Vector3 CoordsToWorld (TileCoords coords, bool centered = false)
	{
	    Vector3 p = coords.x * options.tileSize_x
	            + coords.layer.transform.position.y * Vector3.up
	            + coords.z * options.tileSize_z;

	    if (centered)
	        p += options.tileSize * 0.5f;

	    return p;
	}

	#endregion

	#region Placeable Functions

	public void AddPlaceable (Placeable instance, TileCoords coords)
	{
	    coords.layer.AddObject(coords.x, coords.z, instance);

	}

	public void AddPlaceable (Placeable instance, Vector3 position, Quaternion rotation, int layerIndex)
	{
	    AddPlaceable(instance, instance.settings, position, rotation, layerIndex);
	}

	/// <summary>
	/// GetLayer adds layers up to layerIndex. The rotation is applied before the layer places the
	/// instance by its world position.
	/// </summary>
	public void AddPlaceable (Placeable instance, PSettings settings, Vector3 position, Quaternion rotation, int layerIndex)
	{
	    Layer layer = GetLayer(layerIndex, true);

	    instance.transform.rotation = rotation;
	    layer.AddObject(position, instance);
	}



	/// <summary>
	/// Only footprints wider or deeper than one tile are handled. Cell [row][col] of filledTiles is
	/// offset by ((rows-1-row-1)·tileSize.x, 0, (cols-1-col)·tileSize.z) and then rotated. Example
	/// for a 2×2 footprint: cell [0][0] gives (0, 0, tileSize.z) and cell [1][1] gives
	/// (-tileSize.x, 0, 0). Neighbours are re-picked only when FillSpot reports that the spot was
	/// empty.
	/// </summary>
	public void FillSpots (PSettings settings, Placeable instance, Vector3 position, Quaternion rotation, Layer layer)
	{
	    if (settings.width > 1 || settings.depth > 1) {
	        GetOptions();
	        for (int col = 0; col < settings.filledTiles[0].Length; col ++) {
	            for (int row = 0; row < settings.filledTiles.Length; row ++) {
	                if (settings.filledTiles[row][col]) {
	                    float offZ = settings.filledTiles[0].Length -1 - col;
	                    float offX = settings.filledTiles.Length -1 - row;
	                    Vector3 hPoint = SnapToGrid(position + rotation * new Vector3((offX - 1) * options.tileSize.x, 0, offZ * options.tileSize.z));
	                    // Uses the shared scratch coords; only x and z are read before the next
	                    // call, and the given layer is used instead of tc.layer.
	                    TileCoords tc = SnapToTileCoords(hPoint);

	                    bool wasEmpty = layer.FillSpot(tc.x, tc.z, instance);
	                    if (wasEmpty)
	                        AdjustSurroundings(tc.x, tc.z, layer, 1);
	                }
	            }
	        }
	    }
	}

	public void RemovePlaceable (Placeable p)
	{
	    if (p != null && p.coords.layer != null)
	        p.coords.layer.RemoveObject(p);
	}

	#endregion

	#region Layer Functions

	/// <summary>
	/// Height is measured from the world origin; unlike LayerBottom, the Map's own position is not
	/// added.
	/// </summary>
	public Plane GetActivePlane ()
	{
	    GetOptions(false);
	    return new Plane(Vector3.up, Vector3.up * activeLayer.index * options.tileSize.y);
	}

	/// <summary>
	/// Appends the new layer with index Count-1. It is not made active.
	/// </summary>
	public Layer AddLayer ()
	{
	    GetOptions(false);
	    GameObject lGo = new GameObject();
	    Layer layer = lGo.AddComponent<Layer>();
	    layers.Add(layer);
	    layer.index = layers.Count -1;
	    lGo.name = "Layer " + GEN.ZeroPrefixedNumber(4, layer.index.ToString());
	    lGo.transform.parent = transform;
	    // Layers are stacked by tileSize.y, here as in InsertLayer and RefreshLayerIndexes.
	    lGo.transform.localPosition = Vector3.zero + Vector3.up * layer.index * options.tileSize.y;

	    return layer;
	}

	/// <summary>
	/// Later layers keep their old index, name and height after the insert until
	/// RefreshLayerIndexes runs, as Nudge does.
	/// </summary>
	void InsertLayer (int index = 0)
	{
	    GetOptions(false);
	    GameObject lGo = new GameObject();
	    Layer layer = lGo.AddComponent<Layer>();

	    layers.Insert(index, layer);
	    layer.index = index;
	    lGo.name = "Layer " + GEN.ZeroPrefixedNumber(4, layer.index.ToString());
	    lGo.transform.parent = transform;
	    lGo.transform.localPosition = Vector3.zero + Vector3.up * layer.index * options.tileSize.y;
	}

	/// <summary>
	/// Drops the list entry without destroying anything, which suits entries whose object is
	/// already gone.
	/// </summary>
	void ReplaceLayer (int index = 0)
	{
	    layers.RemoveAt(index);
	    InsertLayer(index);
	}

	/// <summary>
	/// Renumbers every layer to its list position and moves it to index × tileSize.y.
	/// </summary>
	public void RefreshLayerIndexes ()
	{
	    GetOptions(false);
	    for (int i = 0; i < layers.Count; i ++) {
	        Layer layer = layers[i];
	        layer.index = i;
	        layer.gameObject.name = "Layer " + GEN.ZeroPrefixedNumber(4, layer.index.ToString());
	        layer.transform.localPosition = Vector3.zero + Vector3.up * layer.index * options.tileSize.y;
	    }
	}

	/// <summary>
	/// Indices at or beyond Count are ignored.
	/// </summary>
	public void RemoveLayer (int index)
	{
	    if (index < layers.Count) {
	        RemoveLayer(layers[index]);
	    }
	}

	/// <summary>
	/// Remaining layers keep their old indexes until RefreshLayerIndexes runs.
	/// </summary>
	public void RemoveLayer (Layer layer)
	{
	    layer.RemoveAllTiles();
	    layers.Remove(layer);
	    DestroyImmediate(layer.gameObject);
	}

	/// <summary>
	/// A positive or zero index walks downward (Mathf.Sign(0) is 1). A negative index walks upward
	/// through null results to layer 0. Example: -2 checks -2, then -1, then returns layer 0. The
	/// result is null only when there are no layers.
	/// </summary>
	public Layer GetNearestLayer (int index)
	{
	    int sign = -(int)Mathf.Sign(index);
	    Layer result = null;
	    while (result == null)
	    {

	        result = GetLayer(index);

	        index += sign;
	        if (sign > 0 && index > layers.Count)
	            break;
	        if (sign < 0 && index < 0)
	            break;
	    }

	    return result;
	}

	/// <summary>
	/// Negative indices always give null. Indices past the end give null unless addIfNonexistent is
	/// set.
	/// </summary>
	public Layer GetLayer (int index, bool addIfNonexistent = false)
	{
	    if (index < 0)
	        return null;

	    if (index > layers.Count-1) {
	        if (!addIfNonexistent)
	            return null;

	        int last = layers.Count -1;
	        // Adds the missing layers up to the index, e.g. 3 layers and index 5 adds layers 3, 4
	        // and 5, leaving 6 layers.
	        for (int i = last; i < index; i ++)
	            AddLayer();
	    }
	    return layers[index];
	}

	/// <summary>
	/// Walks down from the top and stops at the first non-empty layer. Layers below stopIndex are
	/// never removed, so the default keeps layer 0.
	/// </summary>
	void RemoveEmptyLayers (int stopIndex = 1)
	{
	    for (int i = layers.Count -1; i >= stopIndex; i --) {
	        if (layers[i].isEmpty())
	            RemoveLayer(layers[i]);
	        else
	            break;
	    }
	}

	public void SetLayer (int index)
	{
	    // The stop index is the requested index clamped to [1, Count-1], so an existing target is
	    // never trimmed. Example: with five layers whose top two are empty, index 2 removes layers
	    // 4 and 3. A negative index still trims before returning.
	    RemoveEmptyLayers(Mathf.Max(1, Mathf.Min(index, layers.Count-1)));
	    if (index < 0)
	        return;

	    if (index > layers.Count-1)
	    {
	        // Same counting as GetLayer: with 2 layers and index 3, two layers are added, giving 4.
	        for (int i = layers.Count -1; i < index; i ++)
	            AddLayer();
	    }

	    // Reassigned after the trimming, so a removed active layer is not kept.
	    activeLayer = layers[index];

	    GetOptions();
	    options.UpdateLayerMaterials();
	    UpdateLayerMaterials(index);
	}

	public void UpdateLayerMaterials ()
	{
	    UpdateLayerMaterials(activeLayer.index);
	}

	public void UpdateLayerMaterials (int activeIndex)
	{
	    UpdateLayerMaterials(activeIndex, activeIndex, layers.Count);
	}

	/// <summary>
	/// Updates the window [fromIndex-reach, fromIndex+reach], clamped to the list. Layers below
	/// activeIndex get false and layers above get true. Example with six layers, active 2, from 4,
	/// reach 1: layers 3, 4 and 5 get true. Nothing happens when updateMaterials is false.
	/// </summary>
	public void UpdateLayerMaterials (int activeIndex, int fromIndex, int reach)
	{
	    if (updateMaterials)
	    {
	        int from = fromIndex - reach;
	        from = from < 0 ? 0 : from;
	        int to = fromIndex + reach;
	        to = to >= layers.Count-1 ? layers.Count-1 : to;

	        layers[activeIndex].SetAsActiveMaterial();
	        for (int s = from; s < activeIndex; s ++) {
	            layers[s].UpdateLayerMaterial(false);
	        }
	        for (int a = to; a > activeIndex; a --) {
	            layers[a].UpdateLayerMaterial(true);
	        }

	    }
	}

	public void ResetAllLayerMaterials ()
	{
	    foreach (Layer l in layers)  {
	        l.ResetToDefaultMaterial();
	    }
	}

	public float LayerBottom ()
	{
	    return LayerBottom(activeLayer);
	}

	/// <summary>
	/// Example: with the map at y 10, tileSize.y 2 and index 3, the bottom is 16 and LayerTop gives
	/// 18.
	/// </summary>
	public float LayerBottom (Layer ofLayer)
	{
	    return transform.position.y + ofLayer.index * options.tileSize.y;
	}

	public float LayerTop ()
	{
	    return LayerTop(activeLayer);
	}

	public float LayerTop (Layer ofLayer)
	{
	    return LayerBottom(ofLayer) + options.tileSize.y;
	}

	#endregion

	#region Populate Functions

	/// <summary>
	/// A positive ny inserts ny empty layers at the bottom and copies the old bottom layer down
	/// into them. A negative ny deletes the bottom |ny| layers and refreshes the new layer 0.
	/// Either way, indexes and border tiles are refreshed.
	/// </summary>
	public void Nudge (int nx, int ny, int nz)
	{
	    if (!layersReloaded)
	        ReloadLayers();

	    foreach (Layer l in layers)
	    {
	        l.Nudge(nx, ny, nz);
	    }

	    if (ny > 0) {
	        for (int i = 0; i < ny; i ++) {
	            InsertLayer(i);
	        }
	    }
	    else {
	        if (ny < 0) {
	            // Removes from the highest index down so earlier removals do not shift the ones
	            // still due. With ny -2, layer 1 goes first and then layer 0.
	            for (int o = Mathf.Abs(ny) -1; o >= 0; o --)
	                RemoveLayer(o);
	        }
	    }

	    RefreshLayerIndexes();

	    RefreshBorder();
	    if (ny > 0) {
	        // After ny insertions, the old bottom layer sits at index ny, so its tiles are copied
	        // into that index and every layer below it.
	        FillBelow(ny);
	    }
	    else {
	        if (ny < 0) {
	            RefreshLayer(0);
	        }
	    }
	}

	/// <summary>
	/// A downward nudge counts as a loss if any of the bottom |nudgeY| layers holds content.
	/// Otherwise each layer judges the horizontal shift.
	/// </summary>
	public bool WillNudgeHaveLoss (int nudgeX, int nudgeY, int nudgeZ)
	{
	    if (nudgeY < 0) {
	        for (int o = 0; o < Mathf.Abs(nudgeY); o ++)
	        {
	            if (o < layers.Count && !layers[o].isEmpty())
	                return true;
	        }
	    }

	    foreach (Layer l in layers)
	    {
	        if(l.WillNudgeHaveLoss(nudgeX, nudgeZ))
	            return true;
	    }

	    return false;
	}

	public void FillBelow (int layerIndex)
	{
	    layerIndex = Mathf.Clamp(layerIndex, 0, layers.Count-1);
	    Layer layer = GetLayer(layerIndex);
	    if (layer != null) {
	        // tiles is read as columns of x, each holding z entries, so t is tileX and r is tileZ.
	        for (int t = 0; t < layer.tiles.Count; t++)
	        {
	            for (int r = 0; r < layer.tiles[t].Count; r ++)
	            {
	                DuplicateDown(t, r, layer);
	            }
	        }
	    }
	}

	public void DuplicateDown (int tileX, int tileZ, Layer layer)
	{
	    Tile tile = layer.GetTile(tileX, tileZ);
	    if (tile == null)
	        return;

	    // Must be set before PlaceTile, which stamps newTile.tileType from
	    // TilePicker.lastTileType.
	    TilePicker.lastTileType = tile.tileType;
	    Tile prefab = tile.meshSet.GetByTileType(tile.tileType);

	    for (int i = layer.index; i >= 0; i --) {
	        PlaceTile(tileX, tileZ, layers[i], prefab, tile.meshSet);
	    }
	}

	public void AddTilesAt (int tileX, int tileZ, bool fill = true)
	{
	    AddTilesAt(tileX, tileZ, activeLayer.index, fill);
	}

	public void AddTilesAt (int tileX, int tileZ, int layerIndex, bool fill = true)
	{
	    GetOptions(false);
	    AddTilesAt(tileX, tileZ, layerIndex, options.GetBrushReach(false), fill);
	}

	/// <summary>
	/// Negative coordinates are rejected with an error. The picked set's mid tile goes at the
	/// centre, optionally with a filled square of radius reach, and neighbours within reach+1 are
	/// re-picked. Unless CountSurroundings finds 8 for TerrainType.none around the spot in the
	/// layer below, the same brush recurses one layer down. The layer above is only re-picked.
	/// </summary>
	public void AddTilesAt (int tileX, int tileZ, int layerIndex, int reach, bool fill = true)
	{
	    GetOptions(false);

	    if (tileX < 0 || tileZ < 0)
	    {
	        Debug.LogError("DO NOT PLACE TILES BELOW ZERO (for the moment)");
	        return;
	    }

	    Layer layer = layers[layerIndex];

	    MeshSet chosenOne = TilePicker.PickMeshSet(tileX, tileZ, this, layer);
	    PlaceTile(tileX, tileZ, layer, chosenOne.mid, chosenOne);
	    if (fill) {
	        FillSurroundings(tileX, tileZ, layer, chosenOne.mid, chosenOne, reach);
	    }

	    AdjustSurroundings(tileX, tileZ, layer, reach + 1);

	    Layer below = GetLayer(layerIndex-1);
	    if (below != null) {
	        if (TilePicker.CountSurroundings(tileX, tileZ, below, TerrainType.none) != 8) {
	            AddTilesAt(tileX, tileZ, layerIndex-1, reach, fill);
	        }
	        else {
	            AdjustSurroundings(tileX, tileZ, below, reach + 1);
	        }
	    }

	    Layer above = GetLayer(layerIndex+1);
	    if (above != null) {
	        AdjustSurroundings(tileX, tileZ, above, reach + 1);
	    }

	}

	/// <summary>
	/// Covers a square of side 2·reach+1 without its centre, so reach 1 gives 8 cells. Occupied
	/// cells are kept unless overrideExisting is set.
	/// </summary>
	public void FillSurroundings (int tileX, int tileZ, Layer layer, Tile tilePrefab, MeshSet meshSet, int reach = 1, bool overrideExisting = false)
	{
	    for (int nX = tileX - reach; nX <= tileX + reach; nX ++)
	    {
	        for (int nZ = tileZ - reach; nZ <= tileZ + reach; nZ ++)
	        {
	            if (nZ == tileZ && nX == tileX)
	                continue;

	            Tile check = layer.GetTile (nX, nZ);
	            if (check == null || overrideExisting)
	                PlaceTile(nX, nZ, layer, tilePrefab, meshSet);
	        }
	    }
	}

	/// <summary>
	/// Re-picks the mesh set and tile for each allowed cell in the square. Empty cells never gain a
	/// tile. Existing Tiles flagged isReplacement are left alone. A reach of 0 skips the scan but
	/// still refreshes materials for the layers within one of this one.
	/// </summary>
	public void AdjustSurroundings (int tileX, int tileZ, Layer layer, int reach = 2)
	{
	    if (reach != 0) {
	        for (int nX = tileX - reach; nX <= tileX + reach; nX ++)
	        {
	            for (int nZ = tileZ - reach; nZ <= tileZ + reach; nZ ++)
	            {
	                if(!options.TileAllowed(nX, nZ))
	                    continue;

	                //if a tile should be replaced by another one, do it here;
	                MeshSet chosenOne = TilePicker.PickMeshSet(nX, nZ, this, layer);
	                Tile prefab = TilePicker.PickTile(chosenOne, nX, nZ, this, layer);

	                MapObject tile = layer.GetObject(nX, nZ);
	                if (tile != null && tile != prefab && tile is Tile && ! (tile as Tile).isReplacement)
	                        PlaceTile(nX, nZ, layer, prefab, chosenOne);
	            }
	        }
	    }

	    UpdateLayerMaterials(activeLayer.index, layer.index, 1);
	}

	/// <summary>
	/// Records the type first because the Tile overload copies TilePicker.lastTileType into the new
	/// tile.
	/// </summary>
	public void PlaceTile (int tileX, int tileZ, Layer layer, TileType tileType, MeshSet meshSet)
	{
	    TilePicker.lastTileType = tileType;
	    PlaceTile(tileX, tileZ, layer, meshSet.GetByTileType(tileType), meshSet);
	}
	/// <summary>
	/// Nothing is placed on disallowed cells or with a null prefab. With lockToGround on, the
	/// ground check uses activeLayer rather than the layer parameter.
	/// </summary>
	public void PlaceTile (int tileX, int tileZ, Layer layer, Tile tilePrefab, MeshSet meshSet)
	{
	    if (options.TileAllowed(tileX, tileZ) && tilePrefab != null)
	    {
	        if (!options.lockToGround || OverGround(tileX, tileZ, activeLayer))
	        {

	            Tile newTile = Instantiate(tilePrefab);

	            newTile.SetTerrainType(meshSet.defaultTerrainType);
	            // setPickedBy and tileType come from TilePicker's static state as left by the most
	            // recent pick or placement call.
	            newTile.setPickedBy = TilePicker.spb;
	            newTile.meshSet = meshSet;
	            newTile.tileType = TilePicker.lastTileType;

	            layer.AddTile(tileX, tileZ, newTile);
	        }
	    }
	}

	/// <summary>
	/// Layer 0 always counts as ground. A higher layer is grounded if any lower layer has a tile in
	/// the same cell. Example: for layer 2, a tile in layer 0 is enough.
	/// </summary>
	public bool OverGround(int tileX, int tileZ, Layer layer)
	{
	    if (layer.index == 0)
	        return true;

	    for (int i = 0; i < layer.index; i ++)
	    {
	        if (GetLayer(i).GetTile(tileX, tileZ) != null)
	            return true;
	    }
	    return false;
	}

	/// <summary>
	/// Null coordinates are ignored. The destroy flag is passed through to the layer.
	/// </summary>
	public void RemoveObject (TileCoords tileCoords, bool destroy = false)
	{
	    if (tileCoords != null)
	        tileCoords.layer.RemoveObject(tileCoords.x, tileCoords.z, false, destroy);
	}

	public void RemoveObject (int tileX, int tileZ)
	{
	    RemoveObject(tileX, tileZ, activeLayer.index);
	}

	/// <summary>
	/// Cells that options disallow are ignored. Any object found in the cell is removed, not only
	/// tiles.
	/// </summary>
	public void RemoveObject (int tileX, int tileZ, int layerIndex)
	{
	    GetOptions(false);

	    if (!options.TileAllowed(tileX, tileZ))
	        return;

	    Layer layer = layers[layerIndex];
	    MapObject obj = layer.GetObject(tileX, tileZ);
	    if (obj != null)
	    {
	        layer.RemoveObject(obj);
	    }

	}

	public void RemoveObjectArea (int tileX, int tileZ, int reach, int layerIndex)
	{
	    for (int nX = tileX - reach; nX <= tileX + reach; nX ++)
	    {
	        for (int nZ = tileZ - reach; nZ <= tileZ + reach; nZ ++)
	        {
	            RemoveObject(nX, nZ, layerIndex);
	        }
	    }
	}

	public void RemoveTile (int tileX, int tileZ, bool adjustSurroundings = true)
	{
	    RemoveTile(tileX, tileZ, activeLayer.index, adjustSurroundings);
	}

	/// <summary>
	/// The default adjustment reach is 2 around the removed tile.
	/// </summary>
	public void RemoveTile (int tileX, int tileZ, int layerIndex, bool adjustSurroundings = true)
	{
	    GetOptions();
	    if (!options.TileAllowed(tileX, tileZ))
	        return;

	    Layer layer = layers[layerIndex];
	    Tile tile = layer.GetTile(tileX, tileZ);
	    if (tile != null)
	        layer.RemoveObject(tile);

	    if (adjustSurroundings)
	        AdjustSurroundings(tileX, tileZ, layer);
	}

	public void RemoveTileArea (int tileX, int tileZ, int layerIndex)
	{
	    GetOptions(false);
	    RemoveTileArea(tileX, tileZ, options.GetBrushReach(true), layerIndex);
	}

	/// <summary>
	/// Tiles are removed without per-tile adjustment, then floaters within reach+1 are purged. The
	/// same area is cleared in the layer above, recursing to the top, and the layer above and below
	/// are re-picked.
	/// </summary>
	public void RemoveTileArea (int tileX, int tileZ, int reach, int layerIndex)
	{
	    for (int nX = tileX-reach; nX <= tileX + reach; nX ++)
	    {
	        for (int nZ = tileZ-reach; nZ <= tileZ + reach; nZ ++)
	        {
	            RemoveTile(nX, nZ, layerIndex, false);
	        }
	    }

	    PurgeFloaters(tileX, tileZ, reach + 1, layerIndex, true);

	    Layer above = GetLayer(layerIndex+1);
	    if (above != null) {
	        RemoveTileArea(tileX, tileZ, reach, above.index);
	        AdjustSurroundings(tileX, tileZ, above, reach + 1);
	    }

	    Layer below = GetLayer(layerIndex-1);
	    if (below != null) {
	        AdjustSurroundings(tileX, tileZ, below, reach + 1);
	    }

	}

	/// <summary>
	/// Removing a tile can leave its neighbours floating, so the scan repeats until a pass removes
	/// nothing, capped at 10 passes.
	/// </summary>
	public void PurgeFloaters (int tileX, int tileZ, int reach, int layerIndex, bool adjustSurroundings = false)
	{
	    Layer layer = GetLayer(layerIndex);
	    if (layer != null) {
	        bool done = false;
	        bool didSomething = false;
	        int t = 0;
	        while (!done) {
	            didSomething = false;
	            for (int nX = tileX - reach; nX <= tileX + reach; nX ++)
	            {
	                for (int nZ = tileZ - reach; nZ <= tileZ + reach; nZ ++)
	                {
	                    if (TilePicker.IsFloater(nX, nZ, layer)) {
	                        didSomething = true;
	                        RemoveTile(nX, nZ, layerIndex, false);
	                    }
	                }
	            }
	            done = ! didSomething;
	            t ++;
	            if (t >= 10) //just in case:
	                done = true;
	        }

	        if (didSomething && adjustSurroundings)
	            AdjustSurroundings(tileX, tileZ, layer, reach + 1);
	    }
	}

	public void RefreshTile (int tileX, int tileZ, int layerIndex, bool readjustSurroundings = true)
	{
	    // Reads options directly for the brush reach, so options must already be loaded.
	    RefreshTile(tileX, tileZ, layerIndex, options.GetBrushReach(false), readjustSurroundings);
	}

	/// <summary>
	/// Empty cells are skipped. With readjust on, the tile is rebuilt through AddTilesAt without
	/// fill, which also re-picks neighbours and can recurse downward; otherwise only the layer
	/// refreshes that tile.
	/// </summary>
	public void RefreshTile (int tileX, int tileZ, int layerIndex, int refreshReach, bool readjustSurroundings = true)
	{
	    Layer layer = GetLayer(layerIndex);
	    if (layer != null) {
	        Tile tile = layer.GetTile(tileX, tileZ);
	        if (tile != null)  {
	            if (readjustSurroundings)
	                AddTilesAt(tileX, tileZ, layer.index, false);
	            else
	                layer.RefreshTile(tile);
	        }
	    }
	}

	/// <summary>
	/// Refreshes row 1 and column 1 of every layer. Fixed-size maps also refresh row depth-2 and
	/// column width-2.
	/// </summary>
	public void RefreshBorder ()
	{
	    GetOptions(false);
	    foreach (Layer l in layers)
	    {
	        RefreshRow(1, l);
	        RefreshColumn(1, l);
	        if (options.isFixedSize) {
	            RefreshRow(l.depth-2, l);
	            RefreshColumn(l.width-2, l);
	        }
	    }
	}

	/// <summary>
	/// Walks x across every column at a fixed z. A negative z is ignored.
	/// </summary>
	public void RefreshRow (int z, Layer l, bool adjustSurroundings = true, int refreshReach = 1)
	{
	    if (z < 0)
	        return;

	    for (int i = 0; i < l.tiles.Count; i ++) {
	        RefreshTile(i, z, l.index, adjustSurroundings);
	    }
	}

	public void RefreshColumn (int x, Layer l, bool adjustSurroundings = true, int refreshReach = 1)
	{
	    // Column indices outside the tiles list are ignored.
	    if (x < 0 || x >= l.tiles.Count)
	        return;

	    for (int i = 0; i < l.tiles[x].Count; i ++) {
	        RefreshTile(x, i, l.index, refreshReach, adjustSurroundings);
	    }
	}

	public void RefreshLayer (int layerIndex, bool adjustSurroundings = true, int refreshReach = 1)
	{
	    Layer layer = GetLayer(layerIndex);
	    if (layer != null)
	        RefreshLayer(layer, adjustSurroundings, refreshReach);
	}

	/// <summary>
	/// Refreshes column by column, so every stored cell goes through RefreshTile.
	/// </summary>
	public void RefreshLayer (Layer l, bool adjustSurroundings = true, int refreshReach = 1)
	{
	    for (int i = 0; i < l.tiles.Count; i ++) {
	        RefreshColumn(i, l, adjustSurroundings, refreshReach);
	    }
	}

	/// <summary>
	/// Each layer refreshes its own tiles; neighbours are not re-picked.
	/// </summary>
	public void RefreshAllTiles ()
	{
	    foreach (Layer l in layers)
	        l.RefreshAllTiles();
	}

	#endregion


}
