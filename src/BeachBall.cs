/*
 * Makes a physics ball that can be picked up and thrown. Picking it up freezes its rigidbody, and
 * putting it down restores physics and pushes it along the throw direction. Each collision adds an
 * impulse at the contact point.
 */
using UnityEngine;

public class BeachBall : Pickup
{
    Rigidbody rig;

    void Awake()
    {
        rig = GetComponent<Rigidbody>();
        tag = "Interactable";
        InitHighlight();
    }

    public override void PutDown(Vector3 direction)
    {
        base.PutDown(direction);
        // Physics is restored before the push, because a kinematic body ignores AddForce.
        rig.isKinematic = false;
        rig.useGravity = true;
        rig.AddForce(direction * throwForce);
    }

    public void OnCollisionEnter(Collision other)
    {
        // Only the first contact point is used, and the impulse is scaled down to a tenth.
        rig.AddForceAtPosition(MyMath.multiplyVectors(other.contacts[0].normal, other.relativeVelocity) * .1f, other.contacts[0].point, ForceMode.Impulse);
    }

    public override void Interact(Player player)
    {
        // Made kinematic before the base call so gravity and collisions stop moving it.
        rig.isKinematic = true;
        rig.useGravity = false;
        base.Interact(player);
    }
}
