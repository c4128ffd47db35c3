/*
 * Four named merge categories with explicit values zero to three.
 */
using UnityEngine;

	public enum MergeGroup{
		general = 0,
		enriched = 1,
		shitty = 2,
		cliff = 3
	}
