/*
 * Map object that can be placed freely, owning a PSettings asset whose uid matches its UniqueID
 * component and whose tile footprint is guessed from its mesh bounds.
 */
using UnityEngine;

public class Placeable : MapObject
{
	public PSettings settings;
	UniqueID _uid;

	public UniqueID GetUID()
	{
		if (_uid == null)
		{
			_uid = gameObject.GetComponent<UniqueID>();
			if (_uid == null)
			{
				_uid = gameObject.AddComponent<UniqueID>();
			}
		}
		return _uid;
	}

	void Reset()
	{
		CreateSettings();
	}

	public PSettings GetSettings()
	{
		return CreateSettings();
	}

	/// <summary>
	/// With force set, a fresh settings instance replaces the current one; otherwise an existing
	/// instance is returned unchanged.
	/// </summary>
	public PSettings CreateSettings(bool force = false)
	{
		if (settings == null || force)
		{
			settings = ScriptableObject.CreateInstance<PSettings>();
			settings.uid = GetUID().value;
			Mesh _msh = GetMesh();
			if (_msh != null)
			{
				settings.GuessFilledTileSettings(_msh.bounds, transform);
			}
		}
		return settings;
	}

	public void GenerateBoxCollision()
	{
		MeshFilter _mf = gameObject.GetComponent<MeshFilter>();
		if (_mf != null)
		{
			Mesh _m = _mf.sharedMesh;
			MeshCollider _mc = gameObject.GetComponent<MeshCollider>();
			if (_mc != null)
			{
				// The MeshCollider is removed so it does not stay alongside the box, which is
				// fitted to the mesh bounds in local space.
				Destroy(_mc);
			}
			BoxCollider _b = gameObject.GetComponent<BoxCollider>();
			if (_b == null)
			{
				_b = gameObject.AddComponent<BoxCollider>();
			}
			_b.size = _m.bounds.size;
			_b.center = _m.bounds.center;
		}
	}

	public Mesh GetMesh()
	{
		MeshFilter _mf = gameObject.GetComponent<MeshFilter>();
		return _mf != null ? _mf.sharedMesh : null;
	}
}
