/*
 * Central store of Resources-relative asset paths, plus converters between those short paths and
 * full Assets/Resources paths. The short forms carry no Assets/Resources/ prefix and no extension,
 * which GetFullAssetPath adds back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ResourcePaths {
	public static string deleteMat = "mat_deleteMesh";
	public static string meshSetStorage = "Storage/meshSetStorage";
	public static string optionsStorage = "Storage/optionsStorage";
	public static string pSettingsStorage = "Storage/placeableSettingsStorage";
	public static string meshSetIconFolder = "Editor Icons/MeshSet/";


	public static string placeableFolder = "Placeables/";

	public static string kidPrefab = "Players/KidPrefab";
	public static string duckPrefab = "Players/DuckPrefab";
	public static string oldFellaPrefab = "Players/OldFellaPrefab";
	public static string spheroidPrefab = "Players/SpheroidPrefab";
	public static string lanternPrefab = "Players/LanternaPrefab";
	public static string housePrefab = "Players/HousePrefab";
	
	public static string painting_cactus = "Paintings/Painting_Cactus";
	public static string painting_couple = "Paintings/Painting_Couple";
	public static string painting_cat = "Paintings/Painting_Cat";



	/// <summary>
	/// For example Storage/optionsStorage becomes Assets/Resources/Storage/optionsStorage.asset.
	/// </summary>
	public static string GetFullAssetPath(string resourcePath) {
		return "Assets/Resources/"+resourcePath+".asset";
	}

	public static string GetFullFolderPath(string resourcePath) {
		return "Assets/Resources/"+resourcePath;
	}

	/// <summary>
	/// Reverses that conversion: removes every Assets/Resources/ occurrence, then cuts at the first
	/// dot, so Assets/Resources/Storage/optionsStorage.asset gives Storage/optionsStorage; a dot in
	/// a folder name also cuts there, and a dot at index 0 is kept.
	/// </summary>
	public static string GetResourcePath(string fullPath) {
		string s = fullPath.Replace("Assets/Resources/", string.Empty);
		int i = s.IndexOf('.');
		if(i > 0) s = s.Remove(i);
		return s;
	}

}
