/*
 * Draws editor debug shapes with Unity's Gizmos: X marks, arrows and wire squares, in white unless
 * a color is given. Each call sets Gizmos.color, which stays set for later drawing. Shapes come
 * from two half-unit diagonals in the XZ plane, scaled by size and, for arrows and oriented
 * squares, turned by a LookRotation.
 */
using UnityEngine;

public static class GIZ {

	/// <summary>
	/// Together with v45o and their negatives these give the corners (±.5, 0, ±.5), so scaling by
	/// size spans a square of side size.
	/// </summary>
	private static Vector3 v45s = new Vector3(.5f, 0, .5f); //45 degree indicator (Square)
	private static Vector3 v45o = new Vector3(.5f, 0, -.5f); //45 degree indicator (Outer)

	/****************/
	/* Mark Methods */
	/****************/
	public static void DrawX(Vector3 position, float size) { DrawX(position, size, Color.white); }
	public static void DrawX(Vector3 position, float size, Color color) {
		Gizmos.color = color;
		// With size 2 the strokes join (1,0,1) to (-1,0,-1) and (1,0,-1) to (-1,0,1).
		Gizmos.DrawLine(position + (v45s * (size)), position - (v45s * (size)));
		Gizmos.DrawLine(position + v45o * (size), position - v45o * (size));
	}
	
	/**********************/
	/* Directional Arrows */
	/**********************/
	public static void DrawArrow(Vector3 start, Vector3 end, float arrowSize) { DrawArrow(start, end, arrowSize, Color.white); }
	public static void DrawArrow(Vector3 start, Vector3 end, float arrowSize, Color color) {
		Gizmos.color = color;
		Gizmos.DrawLine(start, end);
		Quaternion arrowRot = Quaternion.LookRotation(end - start, Vector3.up);
		// The rotation turns local +Z toward end, so both barbs point back from the tip, one to
		// each side.
		Gizmos.DrawLine(end, end + (arrowRot * v45o * arrowSize));
		Gizmos.DrawLine(end, end - (arrowRot * v45s * arrowSize));
	}

	/***********/
	/* Squares */
	/***********/
	public static void DrawSquare(Vector3 center, float size) { DrawSquare(center, size, Color.white); }
	public static void DrawSquare(Vector3 center, float size, Color color) {
		Gizmos.color = color;
		Vector3 P1 = (center + (v45s * (size))),
				P2 = (center + v45o * (size)),
				P3 = (center - v45o * (size)),
				P4 = (center - (v45s * (size)));
		Gizmos.DrawLine(P1, P3); Gizmos.DrawLine(P1, P2);
		Gizmos.DrawLine(P2, P4); Gizmos.DrawLine(P4, P3);
	}
	public static void DrawSquare(Vector3 position, Vector3 forward, Vector3 up, float size) { DrawSquare(position, forward, up, size, Color.white); }
	public static void DrawSquare(Vector3 position, Vector3 forward, Vector3 up, float size, Color color) {
		Gizmos.color = color;
		Quaternion faceRot = Quaternion.LookRotation(forward, up);
		Vector3 P1 = (position + faceRot * (v45s*(size))),
				P2 = (position + faceRot * (v45o*(size))),
				P3 = (position - faceRot * (v45o*(size))),
				P4 = (position - faceRot * (v45s*(size)));
		Gizmos.DrawLine(P1, P3); Gizmos.DrawLine(P1, P2);
		Gizmos.DrawLine(P2, P4); Gizmos.DrawLine(P4, P3);
	}
}
