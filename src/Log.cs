/*
 * A pickup that spins and bobs in place until picked up. Awake records a perpetual Y rotation and
 * a sine motion on local Y and keeps them. Interacting removes them, freezes the rigidbody, tags
 * it IgnoreGlobalCommands, and moves it and its children onto NoPlayerCollide. Putting down untags
 * it, returns it to layer 0 and throws it.
 */
using UnityEngine;

public class Log : Pickup
{
    Rigidbody rig;

    Effect[] hoverEffects;

    void Awake()
    {
        rig = GetComponent<Rigidbody>();

        EffectManager.BeginRecording();
        Effect hover = EffectManager.AddEffect(transform, "Log", "eulerY");
        hover.motion.DefineAsContinualMotion(20);
        hover.complete.DefineAsPerpetual();

        Effect hoverY = EffectManager.AddEffect(transform, "Log", "localY");
        hoverY.motion.DefineAsSinMotion(.8f, .1f);
        EffectManager.EndRecording();

        hoverEffects = EffectManager.recordedEffects.ToArray();

        // Called after the hover effects are recorded, so the highlight setup is outside the
        // recorded set.
        InitHighlight();
    }

    public override void PutDown(Vector3 direction)
    {
        base.PutDown(direction);
        tag = "Untagged";
        rig.isKinematic = false;
        rig.useGravity = true;
        GEN.SetLayerInChildrenAndSelf(transform, 0, false);
        // A fixed force of 120 is used here rather than throwForce.
        rig.AddForce(direction * 120);
    }

    public override void Interact(Player player)
    {
        rig.isKinematic = true;
        rig.useGravity = false;
        tag = "IgnoreGlobalCommands";
        GEN.SetLayerInChildrenAndSelf(transform, LayerMask.NameToLayer("NoPlayerCollide"), false);
        // The hover effects are removed, not paused, and nothing here adds them back after
        // PutDown.
        EffectManager.RemoveActiveEffects(hoverEffects);
        base.Interact(player);
    }
}
