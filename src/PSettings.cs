using System;
using UnityEngine;

[Serializable]
public class PSettings : ScriptableObject
{
	// Rotational

	public bool orientToGround = false;
	public float minDot = -1f;
	public float maxDot = 1f;

	// Position, rotation:

	public bool randomPosition = false;
	public bool randomRotation = false;

	// General:
	public bool removeOverlapping = false;

	public string uid = string.Empty;

	public int rotationSnap = 90;
	public float positionSnap = 0.5f;

	// 2D Grid like placement on tiles:

	public Vector2 center = Vector2.zero;		// float because 10x10 and 0:10 leads to adding +5 tiles in any direction
	public int width = 1;						// size x
	public int depth = 1;						// size y
	[SerializeField]
	public ScriptableArray[] filledTiles;		// for special filling - 2d array of bool flags

	public void SetSize(int w, int d)
	{
		// x - width, z - depth
		ValidateFilledArray();
		// Resizes when either the stored size or the real array shape differs from the request.
		if (width != w || filledTiles.Length != w || depth != d || filledTiles[0].Length != d)
		{
			Resize(w, d);
		}
	}

	/// <summary>
	/// Hidden from the hierarchy so settings assets do not clutter the scene view.
	/// </summary>
	public void OnEnable()
	{
		hideFlags = HideFlags.HideInHierarchy;
		ValidateFilledArray();
	}

	public bool hasDimension()
	{
		return width > 1 || depth > 1;
	}

	private void ValidateFilledArray(bool reset = false)
	{
		if (filledTiles == null || reset)
		{
			filledTiles = new ScriptableArray[]{ new ScriptableArray() };
		}
	}

	public void GuessFilledTileSettings(UnityEngine.Bounds meshBounds, Transform transform)
	{
		ValidateFilledArray(true);
		// Footprint comes from the mesh size in world units; e.g. a size of (2.4, 1, -1.6) becomes
		// 2 by 2 tiles.
		Vector3 _transformedSize = transform.TransformVector(meshBounds.size);
		Vector3 _newDimension = MyMath.AdjustVector3(MyMath.AdjustVector3(_transformedSize, Mathf.Abs), Mathf.Round);

		SetSize((int)_newDimension.x, (int)_newDimension.z);
		Vector3 _transformedCenter = transform.TransformVector(meshBounds.center);
		_newDimension *= 0.5f;
		Vector3 _c = MyMath.AdjustVector3(_newDimension - _transformedCenter, Mathf.Floor);
		center = new Vector2(_c.x, _c.z);
	}

	public void Resize(int w, int d)
	{
		// Upper bound w + 1 never restricts, so this only raises sizes below 1 to 1.
		w = Mathf.Clamp(w, 1, w + 1);
		d = Mathf.Clamp(d, 1, d + 1);
		// Prepare for outer loop
		ListFunc.ResizeArray(ref filledTiles, w);
		// Create new array objects that are empty to fill in with new bool array
		for (int x = 0; x < w; x++)
		{
			if (filledTiles[x] == null)
			{
				filledTiles[x] = new ScriptableArray();
			}
		}
		// New and old design are fine
		for (int x = 0; x < filledTiles.Length; x++)
		{
			ListFunc.ResizeArray(ref filledTiles[x].array, d, true);
		}
		width = w;
		depth = d;
		center = new Vector2(Mathf.Clamp(center.x, 0, width - 1), Mathf.Clamp(center.y, 0, depth - 1));
	}
}
