/*
 * Named group of placeable prefabs with a cursor, displayIndex, that steps through them and wraps
 * at both ends.
 */
using UnityEngine;

public class PSet : ScriptableObject
{
	public GameObject[] placeables;
	public int displayIndex = 0;

	public void Initialize(string setName, GameObject[] objects)
	{
		name = setName;
		placeables = objects;
	}

	public void IncrementDisplayIndex(int inc)
	{
		if (displayIndex + inc >= placeables.Length)
		{
			SetDisplayIndex(0);
		}
		else if (displayIndex + inc < 0)
		{
			// Stepping below zero wraps to the end: with 5 entries, index 0 and inc -1 give -1,
			// which SetDisplayIndex turns into 4.
			SetDisplayIndex(displayIndex + inc - (placeables.Length%Mathf.Abs(inc)));
		}
		else
		{
			SetDisplayIndex(displayIndex + inc);
		}
	}

	public void SetDisplayIndex(int index)
	{
		displayIndex = index % placeables.Length;
		displayIndex = displayIndex >= 0 ? displayIndex : placeables.Length+displayIndex;
	}
}
