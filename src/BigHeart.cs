/*
 * Grows a pickup from nothing when it starts. Its rigidbody is frozen while it is interacted with
 * and is physics-driven again when it is put down and thrown.
 */
using UnityEngine;

public class BigHeart : Pickup
{
    Rigidbody rig;

    void Start()
    {
        rig = GetComponent<Rigidbody>();
        // Scale starts at zero so the timed "scale" effect added next grows it from nothing.
        transform.localScale = Vector3.zero;

        Effect grow = EffectManager.AddEffect(transform, "BigHeart", "scale");
        grow.motion.DefineAsApproachMotion_Timed(1f, .35f);
        grow.complete.DefineAsTimeLimit();
    }

    public override void PutDown(Vector3 direction)
    {
        rig.useGravity = true;
        rig.isKinematic = false;
        rig.AddForce(direction * throwForce);
        base.PutDown(direction);
    }

    public override void Interact(Player player)
    {
        rig.useGravity = false;
        rig.isKinematic = true;
        base.Interact(player);
    }
}
