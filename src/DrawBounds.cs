/*
 * Editor gizmo component that, while its object is selected, outlines a Bounds box enlarged on
 * each side by a per-axis padding. The padded min and max corners are split into six single-axis
 * vectors, and each gizmo line joins two corners built by summing one vector per axis.
 */
using UnityEngine;

public class DrawBounds : MonoBehaviour {
	public Bounds bounds;
	public Color color = Color.yellow;
	public Vector3 padding = Vector3.one;

	Vector3 min { get { return bounds.min - padding; } }
	Vector3 max { get { return bounds.max + padding; } }

	/// <summary>
	/// Each vector carries one padded coordinate on one axis, so adding one from each axis, such as
	/// left+back+btm, gives a box corner.
	/// </summary>
	Vector3 left { get { return Vector3.right * min.x; } }
	Vector3 btm { get { return Vector3.up * min.y; } }
	Vector3 back { get { return Vector3.forward * min.z; } }

	Vector3 right { get { return Vector3.right * max.x; } }
	Vector3 top { get { return Vector3.up * max.y; } }
	Vector3 front { get { return Vector3.forward * max.z; } }

	void OnDrawGizmosSelected() {
		// Nothing is drawn while bounds is unassigned; otherwise the twelve lines below are the
		// box's twelve edges.
		if(bounds != null) {
			Gizmos.color = color; //bottom
			Gizmos.DrawLine(left+back+btm, right+back+btm);
			Gizmos.DrawLine(left+back+btm, left+front+btm);

			Gizmos.DrawLine(left+back+btm, left+back+top);
			Gizmos.DrawLine(left+back+top, left+front+top);
			Gizmos.DrawLine(left+back+top, right+back+top);

			Gizmos.DrawLine(right+back+btm, right+back+top);
			Gizmos.DrawLine(right+back+btm, right+front+btm);
			Gizmos.DrawLine(right+back+top, right+front+top);

			Gizmos.DrawLine(left+front+btm, right+front+btm);
			Gizmos.DrawLine(left+front+btm, left+front+top);
			
			Gizmos.DrawLine(right+front+btm, right+front+top);
			Gizmos.DrawLine(left+front+top, right+front+top);
		}
	}
}
