/*
 * Map tile component that records its mesh set, tile type and terrain type and hands out its mesh
 * data for merging. Vertices and normals are returned in world space and triangle indices are
 * shifted by a base offset, so lists from several tiles can be joined directly. Setting
 * isReplacement registers or unregisters the tile with its layer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Tile : MapObject
{
	[SerializeField]
	private bool _isReplacement = false;
	public float slipFactor = 0;
	public MeshSet meshSet;
	public TileType tileType;
	public TerrainType terrainType = TerrainType.ground;
	public string setPickedBy = string.Empty;

	public void SetTerrainType(TerrainType tt)
	{
		terrainType = tt;
	}

	public bool isReplacement
	{
		get
		{
			return _isReplacement;
		}
		set
		{
			_isReplacement = value;
			// Coordinates are created first if missing, since the layer is reached through them.
			GetCoords();
			if (_isReplacement)
			{
				coords.layer.AddReplacement(this);
			}
			else
			{
				coords.layer.RemoveReplacement(this);
			}
		}
	}


	// Returns an empty list if there is no mesh attached
	public List<Vector3> GetVertices()
	{
		List<Vector3> _vertices = new List<Vector3>();
		MeshFilter _mf = GetComponent<MeshFilter>();
		if (_mf != null)
		{
			// A MeshFilter here is assumed to carry a mesh; its local points are converted to
			// world positions.
			Vector3[] __vertices = _mf.sharedMesh.vertices;
			for (int vi = 0; vi < __vertices.Length; vi++)
			{
				_vertices.Add(transform.TransformPoint(__vertices[vi]));
			}
		}
		return _vertices;
	}

	public List<Vector3> GetNormals()
	{
		List<Vector3> _normals = new List<Vector3>();
		MeshFilter _mf = GetComponent<MeshFilter>();
		if (_mf != null)
		{
			Vector3[] __normals = _mf.sharedMesh.normals;
			for (int ni = 0; ni < __normals.Length; ni++)
			{
				_normals.Add(transform.TransformDirection(__normals[ni]));
			}
		}
		return _normals;
	}
	public List<int> GetTriangles(int baseIndex)
	{
		baseIndex = baseIndex < 0 ? 0 : baseIndex;

		List<int> _triangles = new List<int>();
		MeshFilter _mf = GetComponent<MeshFilter>();
		if (_mf != null)
		{
			int[] __triangles = _mf.sharedMesh.triangles;
			for (int ti = 0; ti < __triangles.Length; ti++)
			{
				_triangles.Add(baseIndex + __triangles[ti]);
			}
		}
		return _triangles;
	}

	void Update()
	{
	}
}
