/*
 * Generic list and array helpers. The shifting, appending, filling and resizing ones change the
 * collection passed in.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ListFunc
{
	public static IList<T> ShiftArrayForward<T>(IList<T> array, int shift)
	{
		// Walks from the end so each source is read before it is overwritten. The first shift
		// slots keep their old values: a,b,c,d with shift 1 becomes a,a,b,c.
		for (int i = array.Count - 1; i >= shift; i--)
		{
			int sourceIndex = i - shift;
			array[i] = array[sourceIndex];
		}
		return array;
	}

	public static IList<T> ShiftArrayBackward<T>(IList<T> array, int shift)
	{
		// Walks forward for the same reason. The last shift slots stay, so a,b,c,d becomes
		// b,c,d,d.
		for (int i = 0; i < array.Count - shift; i++)
		{
			int sourceIndex = i + shift;
			array[i] = array[sourceIndex];
		}
		return array;
	}

	public static List<T> AddToList<T>(List<T> original, List<T>addendum)
	{
		for (int i = 0; i < addendum.Count; i++)
		{
			original.Add(addendum[i]);
		}
		return original;
	}

	public static void FillList<T>(List<T> list, T value, int size)
	{
		for (int i = 0; i < size; i++)
		{
			list.Add(value);
		}
	}

	public static bool NullFull<T>(List<T> list)
	{
		// An empty list counts as all null.
		foreach(T item in list)
		{
			if (item != null)
				return false;
		}
		return true;
	}

	public static void TraceList<T>(List<T> list, string prefix = "", string suffix = "", bool includeIndex = false)
	{
		for (int i = 0; i < list.Count; i++)
		{
			string message = includeIndex ? i + ": " : string.Empty;
			message += prefix + list[i] + suffix;
			Debug.Log(message);
		}
	}

	public static void TraceArray<T>(T[] array, string prefix = "", string suffix = "", bool includeIndex = false)
	{
		for (int i = 0; i < array.Length; i++)
		{
			string message = includeIndex ? i + ": " : string.Empty;
			message += prefix + array[i] + suffix;
			Debug.Log(message);
		}
	}

	public static void ResizeArray<T>(ref T[] array, int size, T defaultValue = default(T))
	{
		int presize = array.Length;
		System.Array.Resize(ref array, size);
		// Only slots added by growing get defaultValue; shrinking drops the tail.
		for (int i = presize; i < size; i++)
		{
			array[i] = defaultValue;
		}
	}
}
