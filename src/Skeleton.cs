/*
 * A pickup that takes its rigidbody off physics and tags itself to ignore global commands while
 * held. When put down, it restores physics, clears the tag and pushes itself along the drop
 * direction.
 */
using UnityEngine;

public class Skeleton : Pickup
{
    Rigidbody rig;
    public bool isDuck;

	void Awake ()
    {
        rig = GetComponent<Rigidbody>();
        InitHighlight();
    }

    public override void PutDown(Vector3 direction)
    {
        base.PutDown(direction);
        tag = "Untagged";
        rig.isKinematic = false;
        rig.useGravity = true;
        // The drop direction is scaled by 120 before being applied as force.
        rig.AddForce(direction * 120);
    }

    /// <summary>
    /// Freezes the body and disables the first child BoxCollider it finds, if there is one.
    /// </summary>
    public void DisableRig()
    {
        rig.isKinematic = true;
        rig.useGravity = false;
        BoxCollider boxCol = GetComponentInChildren<BoxCollider>();
        if (boxCol != null)
            boxCol.enabled = false;
    }

    internal override void HideSelf()
    {
        SpriteRenderer sr = GetComponentInChildren<SpriteRenderer>();
        // Hides only the first SpriteRenderer among its children and expects one to exist.
        sr.enabled = false;
    }

    public override void Interact(Player player)
    {
        tag = "IgnoreGlobalCommands";
        rig.isKinematic = true;
        rig.useGravity = false;
        base.Interact(player);
    }
}
