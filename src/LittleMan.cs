/*
 * A denizen whose setup skips the base version: it finds no animator, greeting or collider child,
 * tags itself Interactable, and uses Surface as the layer to restore. It switches every collider
 * in itself and its children between layers, and on interaction it hands itself to the player
 * directly instead of calling the base Interact.
 */
using UnityEngine;

public class LittleMan : Denizen
{
    Collider[] colliders;

    internal override void Initialize()
    {
        rig = GetComponent<Rigidbody>();
        tag = "Interactable";
        defaultLayer = "Surface";
        // Collected once here, including colliders on this object itself; colliders added later
        // are not switched.
        colliders = GetComponentsInChildren<Collider>();
    }

    internal override void SetColliderLayer(string layerName)
    {
        int layer = LayerMask.NameToLayer(layerName);

        foreach (Collider c in colliders)
        {
            c.gameObject.layer = layer;
        }
    }

    public override void Interact(Player player)
    {
        rig.isKinematic = true;
        rig.useGravity = false;
        SetColliderLayer("NoPlayerCollide");
        // Skipping base.Interact means neither the interaction sound nor SetHappy runs.
        player.PickupObject(this);
    }

    public override void PutDown(Vector3 direction)
    {
        base.PutDown(direction);
        rig.isKinematic = false;
        rig.useGravity = true;
        rig.AddForce(direction * throwForce);
        SetColliderLayer(defaultLayer);
    }

    internal override void HandleTriggerEnter(Collider other)
    {
    }

    internal override void HandleTriggerExit(Collider other)
    {
    }
}
