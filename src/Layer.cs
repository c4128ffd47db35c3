/*
 * Keeps one layer's map objects in a grid of cells indexed by integer tile x and z, while the
 * objects themselves are child transforms of this component. AddTile, FillSpot and AddObject grow
 * the grid to fit the cell, check the active MapOptions, and then either store the object or
 * destroy it. The removal methods clear cells and can destroy GameObjects with DestroyImmediate.
 * ReloadObjects rebuilds the whole grid from the children's world positions, and Nudge uses it to
 * re-index objects after moving them. Options and the map are cached on demand by GetOptions and
 * GetMap, and the material methods tint the children while the editor is open.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[System.Serializable]
[ExecuteInEditMode]
public class Layer : MonoBehaviour
{
    public int index;

    /// <summary>
    /// Cached by GetOptions and reloaded whenever the active options label changes, so read it only
    /// after calling GetOptions.
    /// </summary>
    private MapOptions options;
    private Map map;

    /// <summary>
    /// Cells are indexed as tiles[x][z] and hold null when empty. Width is the number of columns,
    /// and depth is read from column 0 only. RemoveAllReferences clears every cell holding a given
    /// object, so an object can appear in more than one cell.
    /// </summary>
    [SerializeField]
    public List<List<MapObject>> tiles = new List<List<MapObject>>();
    /// <summary>
    /// ReloadObjects fills this from tiles flagged isReplacement. RemoveObject and RemoveTile drop
    /// an entry when its tile leaves the grid, and the HashSet ignores duplicate adds.
    /// </summary>
    public HashSet<Tile> replacements = new HashSet<Tile>();

    //Options
    public void GetOptions(bool forceChange = false)
    {
        // Reloads when nothing is cached, when forced, or when the cached options' label no longer
        // matches MapOptions.activeOptions. Otherwise the cached instance is kept.
        if (options == null || forceChange)
        {
            options = MapOptions.GetOptions(MapOptions.activeOptions);
        }
        else
        {
            if (options.label != MapOptions.activeOptions)
            {
                options = MapOptions.GetOptions(MapOptions.activeOptions);
            }
        }
    }
    public void GetMap()
    {
        if (map == null)
        {
            map = Map.GetMap();
        }
    }

    //Updating Size
    public int width
    {
        get
        {
            return tiles.Count;
        }
        set
        {
            ResizeWidth(value, true);
        }
    }
    public int depth
    {
        get
        {
            // With no columns the depth is 0, so BelowMaximum is false for every cell and the
            // first add grows the grid.
            if (tiles.Count >= 1)
            {
                return tiles[0].Count;
            }
            return 0;
        }
        set
        {
            ResizeDepth(value, true);
        }
    }
    /// <summary>
    /// Reports whether cropping to the given size would drop any stored object. A column or tail
    /// slice counts as a loss when ListFunc.NullFull is false for it. If neither dimension shrinks,
    /// it returns false without scanning.
    /// </summary>
    public bool WillCropHaveLoss(int newSizeX, int newSizeZ)
    {
        if (newSizeX < width || newSizeZ < depth)
        {
            for (int tx = 0; tx < tiles.Count; tx++)
            {
                if (tx >= newSizeX)
                {
                    if (!ListFunc.NullFull(tiles[tx])) return true;
                }
                else
                {
                    // For example, with columns of length 3 and newSizeZ 2, dif is 1 and only the
                    // cell at z 2 is checked. Columns at or past newSizeX are checked whole above.
                    int dif = tiles[tx].Count - newSizeZ;
                    if (dif > 0)
                    {
                        List<MapObject> range = tiles[tx].GetRange(newSizeZ, dif);
                        if (!ListFunc.NullFull(range)) return true;
                    }
                }
            }
        }
        return false;
    }
    public bool WillNudgeHaveLoss(int nudgeX, int nudgeZ)
    {
        GetOptions();
        for (int tx = 0; tx < tiles.Count; tx++)
        {
            if (!ListFunc.NullFull(tiles[tx]))
            {
                // The X shift is tested once per non-empty column at z 0, and each occupied cell
                // with both shifts, as RemoveNudgedOffTiles tests it.
                if (!options.TileAllowed(tx + nudgeX, 0)) return true;

                for (int tz = 0; tz < tiles[tx].Count; tz++)
                {
                    if (tiles[tx][tz] != null)
                    {
                        if (!options.TileAllowed(tx + nudgeX, tz + nudgeZ)) return true;
                    }
                }
            }
        }
        return false;
    }
    public void RemoveNudgedOffTiles(int nudgeX, int nudgeZ)
    {
        GetOptions();
        for (int tx = 0; tx < tiles.Count; tx++)
        {
            for (int tz = 0; tz < tiles[tx].Count; tz++)
            {
                if (tiles[tx][tz] != null)
                {
                    // The shifted coordinates are tested, but the object is removed from its
                    // unshifted cell, because the grid has not been re-indexed yet.
                    if (!options.TileAllowed(tx + nudgeX, tz + nudgeZ))
                    {
                        RemoveObject(tx, tz, false, true);
                    }
                }
            }
        }
    }

    public void Resize(int sx, int sz)
    {
        width = sx;
        depth = sz;
    }

    public bool isEmpty()
    {
        foreach (List<MapObject> l in tiles)
        {
            if (!ListFunc.NullFull(l))
            {
                return false;
            }
        }
        return true;
    }


    /// <summary>
    /// The order matters. Objects are moved first, then the old grid indices are used to drop
    /// objects whose shifted cell is forbidden, and finally ReloadObjects re-indexes everything
    /// from the new positions.
    /// </summary>
    public void Nudge(int nx, int ny, int nz)
    {
        for (int tx = 0; tx < tiles.Count; tx++)
        {
            foreach (MapObject o in tiles[tx])
            {
                if (o != null)
                {
                    // The shift is applied in world units along x and z only.
                    o.transform.position += Vector3.right * nx + Vector3.forward * nz;
                }
            }
        }
        RemoveNudgedOffTiles(nx, nz);
        ReloadObjects();
    }

    //Replacements
    public void AddReplacement(Tile t)
    {
        this.replacements.Add(t);
    }
    public void RemoveReplacement(Tile t)
    {
        this.replacements.Remove(t);
    }

    //Creation Methods
    private delegate void ResizeWidthDelegate(int index, List<List<MapObject>> list);
    private void ResizeWidth(int newWidth, bool allowShrinkage)
    {
        int currWidth = width;
        int addAmount = (int)MyMath.negOrPos(newWidth - currWidth);

        ResizeWidthDelegate widthDel = AddWidth;
        if (addAmount < 0)
        {
            widthDel = RemoveWidth;
            // Growing is done here as well; setting width through the property allows shrinking,
            // while the callers that only grow pass false.
            if (!allowShrinkage) return;
        }

        // The loop walks twr from the current width until it equals newWidth, stepping by
        // addAmount. It passes twr - 1, which on a shrink is the last column: from 5 to 3 it
        // removes index 4, then index 3.
        for (int twr = currWidth; twr != newWidth; twr += addAmount)
        {
            widthDel(twr - 1, tiles);
        }
    }

    //Add only once
    private void AddWidth(int index, List<List<MapObject>> list)
    {
        List<MapObject> toAdd = new List<MapObject>();
        // New columns get as many cells as the others; ResizeDepth then grows every column to the
        // new depth.
        ListFunc.FillList(toAdd, null, depth);
        list.Add(toAdd);
    }

    //Remove only once
    private void RemoveWidth(int index, List<List<MapObject>> list)
    {
        // RemoveTiles acts only on Tile occupants, looking each one up by reference before the
        // column itself is dropped.
        RemoveTiles(list[index], true);
        list.RemoveAt(index);
    }

    private delegate void ResizeDepthDelegate(int index, List<MapObject> list);
    private void ResizeDepth(int newDepth, bool allowShrinkage)
    {
        int currDepth = depth;
        int addAmount = (int)MyMath.negOrPos(newDepth - currDepth);
        for (int tx = 0; tx < tiles.Count; tx++)
        {
            List<MapObject> column = tiles[tx];
            // Depth is read per column because columns may differ in length.
            currDepth = column.Count;
            addAmount = (int)MyMath.negOrPos(newDepth - currDepth);

            ResizeDepthDelegate depthDel = AddDepth;
            if (addAmount < 0)
            {
                depthDel = RemoveDepth;
                // Each column is resized on its own, so a column that is already longer than
                // newDepth is skipped when shrinking is disallowed, while shorter columns still
                // grow.
                if (!allowShrinkage) continue;
            }

            for (int tzr = currDepth; tzr != newDepth; tzr += addAmount)
            {
                depthDel(tzr - 1, column);
            }
        }
    }

    //Add only once
    private void AddDepth(int index, List<MapObject> list)
    {
        list.Add(null);
    }

    //Remove only once
    private void RemoveDepth(int index, List<MapObject> list)
    {
        // The object is removed by reference through GetTileCoords, which clears the first cell
        // holding it, and then the last slot is dropped.
        MapObject toRemove = list[index];
        if (toRemove != null)
        {
            RemoveObject(toRemove, true, true);
        }
        list.RemoveAt(index);
    }

    /// <summary>
    /// With onlyIfEmpty set, nothing happens unless the grid has no columns. Otherwise the grid is
    /// cleared and rebuilt from the direct children in child order.
    /// </summary>
    public void ReloadObjects(bool onlyIfEmpty = false)
    {
        if (!onlyIfEmpty || tiles.Count == 0)
        {
            tiles.Clear();
            GetMap();
            for (int i = 0; i < transform.childCount; i++)
            {
                MapObject o = transform.GetChild(i).GetComponent<MapObject>();
                if (o != null)
                {
                    if (o is Placeable)
                    {
                        Placeable p = o as Placeable;
                        if (p.coords == null)
                        {
                            p.coords = TileCoords.CreateInstance<TileCoords>();
                        }
                        // Placeables are snapped to the cell under their position and stored there
                        // directly, then handed to the map with this layer so it can fill their
                        // remaining spots.
                        TileCoords coords = map.SnapToTileCoords(p.transform.position, p.coords);
                        FillSpot(coords.x, coords.z, p);
                        map.FillSpots(p.settings, p, p.transform.position, p.transform.rotation, this);
                    }
                    else
                    {
                        AddObject(o.transform.position, o);
                        // A child in a cell the options forbid is destroyed at once, which moves
                        // the next child to this index.
                        if (o == null)
                        {
                            i--;
                        }
                        else if (o is Tile)
                        {
                            if ((o as Tile).isReplacement)
                            {
                                // The replacements set is not cleared before a reload, so existing
                                // entries stay alongside the ones added here.
                                AddReplacement(o as Tile);
                            }
                        }
                    }
                }
            }
        }
    }

    //Actions
    public void AddTile(int tileX, int tileZ, MapObject t, bool removeOld = true)
    {
        GetOptions();
        if (options.TileAllowed(tileX, tileZ))
        {
            // The grid grows but never shrinks here. For example, on a 2 by 2 grid, AddTile(3, 1)
            // adds columns 2 and 3 of length 2, and ResizeDepth(2) leaves the depth unchanged.
            if (!BelowMaximum(tileX, tileZ))
            {
                ResizeWidth(tileX + 1, false);
                ResizeDepth(tileZ + 1, false);
            }
            if (t != null)
            {
                t.transform.parent = this.transform;
                // Centres the object in its cell from the option tile sizes, then multiplies its
                // local position component-wise by MyMath.v101.
                t.transform.position = (tileX * options.tileSize_x) + (tileZ * options.tileSize_z) + options.tileSize * 0.5f;
                t.transform.localPosition = MyMath.multiplyVectors(t.transform.localPosition, MyMath.v101);
            }
            // The previous occupant is destroyed unless removeOld is false; in that case the cell
            // is simply overwritten and the old object is left in the scene.
            if (removeOld)
            {
                RemoveObject(tileX, tileZ, false, true);
            }
            tiles[tileX][tileZ] = t;

            // A null t only clears the cell.
            if (t != null)
            {
                t.coords = TileCoords.CreateNew(this, tileX, tileZ);

                t.InitDefaultMaterial();
            }
        }
        else if (t != null)
        {
            // An object aimed at a forbidden cell is destroyed immediately. Callers then see it
            // compare equal to null, which ReloadObjects relies on.
            DestroyImmediate(t.gameObject);
        }
    }
    public bool FillSpot(int tileX, int tileZ, MapObject o)
    {
        bool newObjectAdded = false;
        GetOptions();
        if (options.TileAllowed(tileX, tileZ))
        {
            if (!BelowMaximum(tileX, tileZ))
            {
                ResizeWidth(tileX + 1, false);
                ResizeDepth(tileZ + 1, false);
            }

            // Storing the object that is already in the cell changes nothing and returns false. A
            // different occupant is destroyed, and the method returns true.
            if (o != tiles[tileX][tileZ])
            {
                RemoveObject(tileX, tileZ, false, true);
                newObjectAdded = true;
            }

            tiles[tileX][tileZ] = o;
        }
        return newObjectAdded;
    }
    public T InstantiateAndAddPrefab<T>(T prefab, Vector3 position, Quaternion rotation) where T : MapObject
    {
        // If the target cell is forbidden, the returned instance has already been destroyed by
        // AddTile.
        T add = Instantiate(prefab);
        add.transform.rotation = rotation;
        AddObject(position, add);
        return add;
    }
    public void AddObject(int tileX, int tileZ, MapObject o)
    {
        o.transform.position = transform.TransformPoint(new Vector3(tileX, 0, tileZ));
        AddTile(tileX, tileZ, o);
    }
    public void AddObject(float xPos, float yPos, float zPos, MapObject o)
    {
        AddObject(new Vector3(xPos, yPos, zPos), o);
    }
    public void AddObject(Vector3 position, MapObject o)
    {
        GetOptions();
        GetMap();
        // Passes removeOld false, so an existing occupant loses its cell without being destroyed.
        // The exact position is restored afterwards because AddTile centres the object in the
        // cell.
        TileCoords coords = map.SnapToTileCoords(position, false);
        AddTile(coords.x, coords.z, o, false);
        if (o != null)
        {
            o.transform.position = position;
        }
    }
    public Tile ReplaceTile(Tile t, MeshSet meshSet, TileType tileType, bool asReplacement = true)
    {
        Tile newTile = meshSet.GetByTileType(tileType);
        // The coordinates must be read before removal, because GetTileCoords finds the tile only
        // while it is still in the grid.
        TileCoords oldCoords = GetTileCoords(t);
        RemoveObject(t, false, true);
        Tile add = Instantiate(newTile);
        add.SetTerrainType(t.terrainType);
        add.meshSet = meshSet;
        add.tileType = tileType;

        AddTile(oldCoords.x, oldCoords.z, add);
        // The flag is set after AddTile. Only ReloadObjects copies it into the replacements set.
        add.isReplacement = asReplacement;
        return add;
    }
    public void RefreshTile(int tileX, int tileZ)
    {
        Tile t = GetTile(tileX, tileZ);
        RefreshTile(t);
    }
    public void RefreshTile(Tile t)
    {
        if (t != null)
        {
            // Rebuilds the tile from its own mesh set and type as a non-replacement, so a
            // refreshed tile loses replacement status.
            ReplaceTile(t, t.meshSet, t.tileType, false);
        }
    }
    public void RefreshAllTiles()
    {
        // Each new tile is placed in the same cell as the one it replaces, so the grid's shape
        // stays the same during this walk.
        for (int tx = tiles.Count - 1; tx >= 0; tx--)
        {
            for (int tz = tiles[tx].Count - 1; tz >= 0; tz--)
            {
                if (tiles[tx][tz] is Tile)
                {
                    Tile t = tiles[tx][tz] as Tile;
                    RefreshTile(t);
                }
            }
        }
    }
    public bool inCurrentBounds(int tileX, int tileZ)
    {
        return AboveMinimum(tileX, tileZ) && BelowMaximum(tileX, tileZ);
    }
    public bool AboveMinimum(int tileX, int tileZ)
    {
        return tileX >= 0 && tileZ >= 0;
    }
    public bool BelowMaximum(int tileX, int tileZ)
    {
        return tileX < width && tileZ < depth;
    }
    public MapObject GetObject(int tileX, int tileZ)
    {
        if (inCurrentBounds(tileX, tileZ))
        {
            return tiles[tileX][tileZ];
        }
        return null;
    }
    public Tile GetTile(int tileX, int tileZ)
    {
        MapObject o = GetObject(tileX, tileZ);
        if (o is Tile)
        {
            return o as Tile;
        }
        return null;
    }
    public TileCoords GetTileCoords(MapObject o)
    {
        // Linear scan that returns the first match, at the lowest x and then the lowest z, and
        // returns null if the object is not stored anywhere.
        for (int tx = 0; tx < tiles.Count; tx++)
        {
            int tz = tiles[tx].IndexOf(o);
            if (tz >= 0)
            {
                return TileCoords.CreateNew(this, tx, tz);
            }
        }
        return null;
    }
    public void RemoveObject(MapObject o, bool ignoreBounds = false, bool destroyObject = true)
    {
        TileCoords coords = GetTileCoords(o);
        if (coords != null)
        {
            RemoveObject(coords.x, coords.z, ignoreBounds, destroyObject);
        }
    }
    public void RemoveObject(int tileX, int tileZ, bool ignoreBounds = false, bool destroyObject = true)
    {
        if (inCurrentBounds(tileX, tileZ) || ignoreBounds)
        {
            MapObject t = tiles[tileX][tileZ];
            if (t != null)
            {
                // For non-Tile occupants the cast yields null, and the set lookup then finds
                // nothing to remove.
                if (replacements.Contains(t as Tile))
                {
                    this.RemoveReplacement(t as Tile);
                }
                if (t is Placeable)
                {
                    Placeable p = t as Placeable;
                    // A Placeable with a dimension is cleared from every cell it occupies, not
                    // only the one addressed.
                    if (p.settings.hasDimension())
                    {
                        RemoveAllReferences(t);
                    }
                }
                // With destroyObject false, only the grid entry is cleared and the GameObject
                // stays in the scene.
                if (destroyObject) DestroyImmediate(t.gameObject);
            }
            tiles[tileX][tileZ] = null;
        }
    }
    public void RemoveAllReferences(MapObject o)
    {
        for (int tx = 0; tx < tiles.Count; tx++)
        {
            for (int tz = 0; tz < tiles[tx].Count; tz++)
            {
                MapObject m = tiles[tx][tz];
                if (m == o)
                {
                    tiles[tx][tz] = null;
                }
            }
        }
    }
    public void RemoveTile(MapObject t, bool ignoreBounds = false)
    {
        if (t is Tile)
        {
            RemoveObject(t, ignoreBounds, true);
        }
    }
    public void RemoveTile(int tileX, int tileZ, bool ignoreBounds = false)
    {
        if (inCurrentBounds(tileX, tileZ) || ignoreBounds)
        {
            // Unlike RemoveObject, this leaves non-Tile occupants untouched and always destroys
            // the tile it removes.
            MapObject t = tiles[tileX][tileZ];
            if (t != null)
            {
                if (t is Tile)
                {
                    if (replacements.Contains(t as Tile))
                    {
                        this.RemoveReplacement(t as Tile);
                    }
                    DestroyImmediate(t.gameObject);
                    tiles[tileX][tileZ] = null;
                }
            }
        }
    }
    /// <summary>
    /// Passes ignoreBounds true, and every index it visits comes from the grid's own columns.
    /// </summary>
    public void RemoveAllTiles()
    {
        for (int tx = 0; tx < tiles.Count; tx++)
        {
            for (int tz = 0; tz < tiles[tx].Count; tz++)
            {
                RemoveTile(tx, tz, true);
            }
        }
    }
    public void RemoveTiles(List<MapObject> tiles, bool ignoreBounds = false)
    {
        // Walks a snapshot of the list, because RemoveTile writes into the grid while the loop
        // runs.
        foreach (MapObject o in tiles.ToArray())
        {
            RemoveTile(o, ignoreBounds);
        }
    }

    //MATERIALS
    public void ResetToDefaultMaterial()
    {
        // Only direct children carrying a MapObject component are reset.
        int children = transform.childCount;
        for (int i = 0; i < children; i++)
        {
            Transform child = transform.GetChild(i);
            MapObject mChild = child.GetComponent<MapObject>();
            if (mChild != null)
            {
                mChild.ResetToDefaultMaterial();
            }
        }
    }

    public void SetAsActiveMaterial()
    {
        if (GEN.mapEditorIsOpen)
        {
            GetOptions();
            // Without an enabled and assigned active material, the children fall back to their
            // default materials.
            if (options.colorActive && options.activeMaterial != null)
            {
                GEN.SetMaterialInChildren(options.activeMaterial, transform);
            }
            else
            {
                ResetToDefaultMaterial();
            }
        }
    }

    public void UpdateLayerMaterial(bool above)
    {
        if (GEN.mapEditorIsOpen)
        {
            GetOptions();
            Material m;
            // A layer above the current one uses the higher material, and any other layer uses the
            // lower material; either falls back to defaults when it is disabled or unassigned.
            if (above)
            {
                if (options.colorHigher && options.higherMaterial != null)
                {
                    m = options.higherMaterial;
                    GEN.SetMaterialInChildren(m, transform);
                }
                else
                {
                    ResetToDefaultMaterial();
                }
            }
            else
            {
                if (options.colorLower && options.lowerMaterial != null)
                {
                    m = options.lowerMaterial;
                    GEN.SetMaterialInChildren(m, transform);
                }
                else
                {
                    ResetToDefaultMaterial();
                }
            }
        }
    }
}
