using System;
using UnityEngine;


// Because apparently Unity does not parse multidimensional arrays as visible in inspector
[Serializable]
public class ScriptableArray
{
	public bool[] array = { true };

	public int Length
	{
		get
		{
			return array.Length;
		}
	}

	public bool this[int i]
	{
		get
		{
			return array[i];
		}
		set
		{
			array[i] = value;
		}
	}
}
