/*
 * Combines the meshes of map tiles into one mesh on a new GameObject. Merge walks each layer's
 * jagged tile grid, skips tiles that TilePicker reports as surrounded, and appends each tile's
 * world-space vertices, normals and offset triangle indices to shared lists. When removeOverlap is
 * set, MergeVertices collapses close vertices and rewrites the triangles to match before
 * CreateMesh builds the result. The static fields are read during Merge, so set them before
 * calling it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapMerger
{
	/// <summary>
	/// Greatest distance in world units at which two vertices count as one; the comparison is
	/// inclusive.
	/// </summary>
	public static float mergeDist = 0.05f;
	public static bool removeOverlap = true;
	public static string objectName;

	public static void Merge(Map map)
	{
		List<Vector3> _normals = new List<Vector3>();
		List<Vector3> _vertices = new List<Vector3>();
		List<int> _triangles = new List<int>();
		Layer layer;
		Tile tile;
		for (int layerIndex = 0; layerIndex < map.layers.Count; layerIndex++)
		{
			layer = map.layers[layerIndex];
			for (int tileX = 0; tileX < layer.tiles.Count; tileX++)
			{
				for (int tileZ = 0; tileZ < layer.tiles[tileX].Count; tileZ++)
				{
					tile = layer.GetTile(tileX, tileZ);
					if (tile != null)
					{
						if (TilePicker.IsSurrounded(tileX, tileZ, map, layer))
							continue;
						// Triangles are fetched before the vertices are appended, so the current
						// vertex count is the offset of this tile's first vertex; with 24 vertices
						// already gathered, a tile's index 0 becomes 24.
						_triangles.AddRange(GetTriangles(tile, _vertices.Count));
						_vertices.AddRange(GetVertices(tile));
						_normals.AddRange(GetNormals(tile));
					}
				}
			}
		}
		if (removeOverlap)
			MergeVertices(ref _vertices, ref _triangles, ref _normals);
		CreateMesh(_vertices, _triangles, _normals);
	}

	private static void MergeVertices(ref List<Vector3> vertices, ref List<int> triangles, ref List<Vector3> normals)
	{
		int count = vertices.Count;
		List<int> removeIndices;
		// count shrinks as vertices are removed, so the loop stops at the end of the shortened
		// list; removed vertices always lie after i, so i itself never moves.
		for (int i = 0; i < count; i++)
		{
			removeIndices = FindNearVertices(i, vertices, mergeDist);
			if (removeIndices.Count > 0)
			{
				RemoveByIndex(ref vertices, ref normals, removeIndices);
				CorrectTriangles(ref triangles, removeIndices, i);
				count -= removeIndices.Count;
			}
		}
	}

	private static void RemoveByIndex(ref List<Vector3> vertices, ref List<Vector3> normals, List<int> indices)
	{
		// Removing in descending order keeps each index still to be removed pointing at the same
		// vertex.
		Comparison<int> sortIndices = (int a, int b) => { return -1 * a.CompareTo(b); };
		indices.Sort(sortIndices);
		foreach (int i in indices)
		{
			vertices.RemoveAt(i);
			normals.RemoveAt(i);
		}
	}
	private static void CorrectTriangles(ref List<int> triangles, List<int> replaceIndices, int replaceWith)
	{
		// References to a removed vertex go to the kept vertex i, which lies below every removed
		// index and needs no shift; other indices drop by the number of removed vertices below
		// them, so removed {3, 7} turns 9 into 7.
		for (int i = 0; i < triangles.Count; i++)
		{
			if (replaceIndices.Contains(triangles[i]))
			{
				triangles[i] = replaceWith;
			}
			else
			{
				// Indices past a removed vertex move down with the vertices behind it.
				int shift = 0;
				foreach (int r in replaceIndices)
					if (r < triangles[i]) shift++;
				triangles[i] -= shift;
			}
		}
	}

	private static void CorrectTriangles(ref List<int> triangles, List<int> replacedIndices, List<Vector3> oldVertices, List<Vector3> newVertices)
	{
		int newIndex;
		for (int i = 0; i < triangles.Count; i++)
		{
			if (replacedIndices.Contains(triangles[i]))
			{
				newIndex = newVertices.IndexOf(oldVertices[triangles[i]]);
				triangles[i] = newIndex;
			}
		}
	}

	private static List<int> FindNearVertices(int compareIndex, List<Vector3> vertices, float maxDist)
	{
		List<int> removeIndices = new List<int>();
		Vector3 _v1 = vertices[compareIndex];
		Vector3 _v2;
		for (int i = compareIndex + 1; i < vertices.Count; i++)
		{
			_v2 = vertices[i];
			if ((_v2 - _v1).magnitude <= maxDist)
				removeIndices.Add(i);
		}
		return removeIndices;
	}
	private static void CreateMesh(List<Vector3> vertices, List<int> triangles, List<Vector3> normals)
	{
		Mesh _m = new Mesh();
		_m.name = "Merged";
		_m.vertices = vertices.ToArray();
		_m.normals = normals.ToArray();
		_m.triangles = triangles.ToArray();
		GameObject _g = new GameObject();
		_g.name = objectName;
		_g.AddComponent<MeshRenderer>();
		MeshFilter _mf = _g.AddComponent<MeshFilter>();
		_m.RecalculateNormals();
		_m.RecalculateBounds();
		_mf.sharedMesh = _m;
	}

	public static List<int> GetTriangles(Tile tile, int baseIndex)
	{
		return tile.GetTriangles(baseIndex);
	}

	public static List<Vector3> GetVertices(Tile tile)
	{
		return tile.GetVertices();
	}

	public static List<Vector3> GetNormals(Tile tile)
	{
		return tile.GetNormals();
	}
}
