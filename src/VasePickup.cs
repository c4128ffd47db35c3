/*
 * Adapts LittleMan for a vase. Initialize sets the rigidbody, tag and default layer without
 * calling the base version, and layer changes apply to the whole hierarchy.
 */
using UnityEngine;

public class VasePickup : LittleMan
{
    internal override void Initialize()
    {
        rig = GetComponent<Rigidbody>();
        tag = "Interactable";
        defaultLayer = "Surface";
    }


    internal override void SetColliderLayer(string layerName)
    {
        // Applies the named layer to this object and all of its children.
        GEN.SetLayerInChildrenAndSelf(transform, LayerMask.NameToLayer(layerName), true);
    }
}
