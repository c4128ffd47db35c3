/*
 * Stores ScriptableObjects in a list, with a names array kept the same length and order. Adding
 * renames the asset and hides it in the hierarchy. Removal by index, reference or name goes
 * through RemoveName, which must follow assets.RemoveAt because it resizes names to assets.Count.
 * Name lookups compare each asset's own name, not the array.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AssetStorage : ScriptableObject
{
	public List<ScriptableObject> assets = new List<ScriptableObject>();
	public string[] names = new string[0];

	public ScriptableObject AddAsset(string name, ScriptableObject asset)
	{
		assets.Add(asset);
		asset.name = name;
		System.Array.Resize(ref names, assets.Count);
		names[names.Length - 1] = name;
		asset.hideFlags = HideFlags.HideInHierarchy;
		return asset;
	}

	public ScriptableObject GetAsset(int index)
	{
		if (index >= 0 && index < assets.Count)
			return assets[index];
		return null;
	}

	public ScriptableObject GetAsset(string _name)
	{
        foreach (ScriptableObject ass in assets)
			if (ass.name == _name)
				return ass;
		return null;
	}

	public int GetIndex(string _name)
	{
		for (int i = 0; i < assets.Count; i++)
		{
			if (assets[i].name == _name)
				return i;
		}
		// A miss also returns 0, the same result as a match at index 0.
		return 0;
	}

	public int GetIndex(ScriptableObject asset)
	{
		int o = assets.IndexOf(asset);
		return o < 0 ? 0 : o;
	}

	public ScriptableObject RemoveAsset(ScriptableObject asset)
	{
		int i = assets.IndexOf(asset);
		// An asset that is not stored gives -1, so this returns null.
		return RemoveAsset(i);
	}

	public ScriptableObject RemoveAsset(int index)
	{
		if (index >= 0 && index < assets.Count)
		{
			ScriptableObject o = assets[index];
			assets.RemoveAt(index);
			RemoveName(index);
			return o;
		}
		return null;
	}

	public ScriptableObject RemoveAsset(string _name)
	{
		ScriptableObject o = null;
		// Scans from the end, so with duplicate names the last match is removed.
		for (int i = assets.Count - 1; i >= 0; i--)
		{
			if (assets[i].name == _name)
			{
				o = assets[i];
				assets.RemoveAt(i);
				RemoveName(i);
				break;
			}
		}
		return o;
	}

	void RemoveName(int index)
	{
		// Shifts later names left, then trims: names a,b,c with index 1 become a,c.
		for (int n = index + 1; n < names.Length; n++)
		{
			names[n - 1] = names[n];
		}
		System.Array.Resize(ref names, assets.Count);
	}

	public void SetName(ScriptableObject asset, string name)
	{
		ScriptableObject o = GetAsset(name);
		// Refuses a name that another stored asset uses. An asset that is not stored keeps the
		// names untouched.
		if (o != null && o != asset)
		{
			Debug.LogError("The name " + name + " is already in use by another object stored here, use a different one.");
			return;
		}
		int i = assets.IndexOf(asset);
		if (i >= 0)
			names[i] = name;
		asset.name = name;
	}
}
