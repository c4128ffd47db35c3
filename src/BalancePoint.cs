/*
 * Casts a ray straight down from this point, up to reach, and records whether ground was found,
 * its normal and a slip vector for other code to read.
 */
using UnityEngine;

public class BalancePoint : MonoBehaviour {
    public bool hasGround = false;
    public float baseLineSlippage = 0;
    public float reach = 1;
    public Vector3 groundNormal = Vector3.up;
    public Vector3 hitPoint = Vector3.zero;
    public Vector3 slip = Vector3.zero;
    Vector3 slipDir = Vector3.zero;

    void Start() {
        // The slip direction takes the signs of the local x and z, e.g. local (-0.3, 0, 0.5) gives
        // (-1, 0, 1).
        slipDir = new Vector3(Mathf.Sign(transform.localPosition.x), 0, Mathf.Sign(transform.localPosition.z));
    }

    public void AnalyzeGround(int layerMask) {
        var ray = new Ray(transform.position, -Vector3.up);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, reach, layerMask)) {
            hasGround = true;
            groundNormal = hit.normal;
            float s = GetSurfaceSlip(hit);
            // A factor of 0.2 with a baseline of 0.5 clamps to 0.5; a hit 0.25 down with reach 1
            // then scales that to 0.125.
            s = Mathf.Clamp(s, baseLineSlippage, 100);
            s *= hit.distance / reach;
            slip = slipDir * s;
        }
        else {
            hasGround = false;
            groundNormal = Vector3.up;
            slip = Vector3.zero;
        }
    }

    /// <summary>
    /// Ground without a Tile gives 0, so only the baseline applies.
    /// </summary>
    float GetSurfaceSlip(RaycastHit hit) {
        var t = hit.transform.GetComponent<Tile>();
        if (t != null)
            return t.slipFactor;
        return 0;
    }

    void OnDrawGizmos() {
        var ray = new Ray(transform.position, -Vector3.up);

        Gizmos.color = Color.white;
        Gizmos.DrawRay(ray.origin, ray.direction * reach);
    }
}
