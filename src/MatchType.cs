/*
 * Bit flags for eight neighbour directions, plus combined masks for the four sides and for all
 * eight.
 */
using UnityEngine;

	[System.Flags]
	public enum MatchType{
	  None = 0,
	  Left = 1,
	  Right = 2,
	  Top = 4,
	  Bottom = 8,
	  TopLeft = 16,
	  TopRight = 32,
	  BottomLeft = 64,
	  BottomRight = 128,
	  NeighboursFull = Left|Right|Top|Bottom,
	  All = NeighboursFull|TopLeft|TopRight|BottomLeft|BottomRight
	}
