/*
 * A pickup like Skeleton that also moves itself and its children onto the NoPlayerCollide layer
 * while held. When put down, it puts them on layer 0 and also switches physics, clears the tag and
 * applies the drop force.
 */
using UnityEngine;

public class Torch : Pickup
{
    Rigidbody rig;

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
        // Sets layer 0 rather than the layer the torch had before pickup.
        GEN.SetLayerInChildrenAndSelf(transform, 0);
        rig.AddForce(direction * 120);
    }

    public override void Interact(Player player)
    {
        rig.isKinematic = true;
        rig.useGravity = false;
        tag = "IgnoreGlobalCommands";
        GEN.SetLayerInChildrenAndSelf(transform, LayerMask.NameToLayer("NoPlayerCollide"));
        base.Interact(player);
    }

    public void DisableRig()
    {
        rig.isKinematic = true;
        rig.useGravity = false;
        BoxCollider boxCol = GetComponentInChildren<BoxCollider>();
        if (boxCol != null)
            boxCol.enabled = false;
    }

    /// <summary>
    /// Removes the whole GameObject, not only this component.
    /// </summary>
    public void DestroySelf()
    {
        Destroy(gameObject);
    }
}
