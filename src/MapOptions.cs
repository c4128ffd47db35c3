/*
 * Editor settings for the map tools, kept as a ScriptableObject: mesh sets for each terrain kind,
 * layer colours and materials, gizmo colours, brush sizes and grid size. The active set is named
 * by a label kept in PlayerPrefs, and GetOptions resolves that label through an AssetStorage
 * loaded from Resources. The map reference is not serialized and is fetched lazily by GetMap;
 * TileAllowed calls it first, but maxX and maxZ read map directly and need it already loaded.
 */
using System;
using UnityEngine;

[Serializable]
public class MapOptions : ScriptableObject
{
	public MeshSet groundSet;
	public MeshSet cliffSet;
	public MeshSet wallSet;
	public MeshSet wallTrimSet;

	[NonSerialized]
	public Map map;

	public string label = string.Empty;

	public static string activeOptions
	{
		get
		{
			// Falls back to the label "default" when nothing is stored; the setter saves at once
			// so the choice persists.
			return PlayerPrefs.GetString("activeOptions", "default");
		}
		set
		{
			PlayerPrefs.SetString("activeOptions", value);
			PlayerPrefs.Save();
		}
	}

	public bool colorLower = true;
	public bool colorHigher = true;
	public bool colorActive = true;
	public Color lowerColor = Color.white;
	public Color higherColor = Color.white;
	public Color activeColor = Color.white;

	public Material lowerMaterial;
	public Material higherMaterial;
	public Material activeMaterial;

	public bool showGrid = true;

	public bool showPreviewGrid = false;

	public bool lockToGround = true;

	public Color c_grid = Color.cyan,
		 c_highlight = Color.yellow,
		c_delete = Color.red,
		 c_highlight_hid = Color.yellow,
		c_delete_hid = Color.red,
		 c_highlight_hid_surf = Color.yellow,
		c_delete_hid_surf = Color.red,
		c_replacement = Color.magenta;
	public int gridX = 10, gridZ = 10;
	public bool isFixedSize = true;
	public int brushSize = 2;
	public int eraserSize = 2;
	public Vector3 tileSize = new Vector3(1, 0.5f, 1);

	public Vector3 tileSize_x { get
		{
			return Vector3.right * tileSize.x;
		}
	}


	public Vector3 tileSize_y { get { return Vector3.up * tileSize.y; } }
	public Vector3 tileSize_z { get { return Vector3.forward * tileSize.z; } }

	/// <summary>
	/// Copies display, colour and brush settings only; mesh sets, label, tileSize and the map
	/// reference stay as they are.
	/// </summary>
	public void Inherit(MapOptions from)
	{
		colorLower = from.colorLower;
		lowerColor = from.lowerColor;
		lowerMaterial = from.lowerMaterial;

		colorHigher = from.colorHigher;
		higherColor = from.higherColor;
		higherMaterial = from.higherMaterial;

		colorActive = from.colorActive;
		activeColor = from.activeColor;
		activeMaterial = from.activeMaterial;


		showGrid = from.showGrid;
		showPreviewGrid = from.showPreviewGrid;
		lockToGround = from.lockToGround;

		c_grid = from.c_grid;
		c_highlight = from.c_highlight;
		c_delete = from.c_delete;
		c_highlight_hid = from.c_highlight_hid;
		c_delete_hid = from.c_delete_hid;
		c_highlight_hid_surf = from.c_highlight_hid_surf;
		c_delete_hid_surf = from.c_delete_hid_surf;
		c_replacement = from.c_replacement;

		brushSize = from.brushSize;
		eraserSize = from.eraserSize;
		isFixedSize = from.isFixedSize;
		gridX = from.gridX;
		gridZ = from.gridZ;
	}

	public void GetMap()
	{
		if (map == null)
		{
			map = Map.GetMap();
		}
	}

	public bool TileAllowed(int tileX, int tileZ)
	{
		GetMap();
		bool _result = (tileX >= 0 && tileZ >= 0);
		if (!isFixedSize)
		{
			return _result;
		}
		else
		{
			// Bounds are exclusive: with maxX 10, tileX 9 is allowed and 10 is not. Without a
			// fixed size, only negative coordinates are refused.
			return (tileX < map.maxX && tileZ < map.maxZ) && _result;
		}
	}

	public int maxX
	{
		get
		{
			return map.maxX;
		}

		set
		{
			map.maxX = value;
		}
	}

	public int maxZ
	{
		get
		{
			return map.maxZ;
		}

		set
		{
			map.maxZ = value;
		}
	}

	public static MapOptions GetOptions()
	{
		return GetOptions(activeOptions);
	}

	public static MapOptions GetOptions(string optLabel)
	{
		AssetStorage _s = Resources.Load<AssetStorage>(ResourcePaths.optionsStorage);
		return (MapOptions)_s.GetAsset(optLabel);
	}

	public int GetBrushReach(bool isRemoving)
	{
		// Reach counts the tiles beyond the centre tile, so a size of 1 gives 0.
		return isRemoving ? eraserSize - 1 : brushSize - 1;
	}

	public void IncrementBrushSize(int increment, bool eraser = false)
	{
		if (eraser)
		{
			eraserSize = Mathf.Clamp(eraserSize + increment, 1, 99);
		}
		else
		{
			brushSize = Mathf.Clamp(brushSize + increment, 1, 99);
		}
	}

	public void UpdateLayerMaterials()
	{
		// Writes into the material objects themselves, so every renderer sharing one changes
		// colour.
		if (lowerMaterial != null)
			lowerMaterial.SetColor("_Color", lowerColor);
		if (higherMaterial != null)
			higherMaterial.SetColor("_Color", higherColor);
		if (activeMaterial != null)
			activeMaterial.SetColor("_Color", activeColor);
	}
}
