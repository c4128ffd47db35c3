/*
 * Keeps a shadow under its parent by casting a ray down from one unit above it, laying the shadow
 * flat on the surface hit and shrinking it as the height grows.
 */
using UnityEngine;

public class DropShadow : MBehaviour
{
    Transform parent;
    public Vector3 defaultScale;

    float fullScaleDist;

    float defaultY;

    public float minScale = 0.1f;
    public float minScaleDist = 20f;

    int lMask;

    void Start()
    {
        lMask = ~LayerMask.GetMask("Player", "Ignore Raycast");

        parent = transform.parent;
        defaultScale = transform.localScale;
        fullScaleDist = transform.localPosition.y;
    }

    void Update()
    {
        RaycastHit hit;
        if(Physics.Raycast(parent.position + Vector3.up, -Vector3.up, out hit, 100f, lMask))
        {
            y = hit.point.y + fullScaleDist;
            transform.forward = hit.normal;
        }
        else
        {
            y = parent.position.y + 100f;
            transform.forward = Vector3.up;
        }

        // Height beyond the starting offset, over minScaleDist, sets the shrink: with an offset of
        // 0.5 and a local height of 10.5, adjScale is 10 / 20 = 0.5 and the shadow is 0.1 + 0.5 *
        // 0.9 = 0.55 of defaultScale.
        float adjScale = Mathf.Clamp01(Mathf.Clamp(Mathf.Abs(transform.localPosition.y) - fullScaleDist, 0f, Mathf.Abs(transform.localPosition.y)) / minScaleDist);

        transform.localScale = (minScale + ((1-adjScale)*(1 - minScale))) * defaultScale;
    }
}
