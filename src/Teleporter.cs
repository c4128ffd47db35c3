/*
 * Teleporter replaces interaction with a trigger: a collider tied to a Player starts a dream fade
 * to the connected scene and door. TeleportSpecial also spawns an object on arrival and can launch
 * the player.
 */
using UnityEngine;

public class Teleporter : Door {

    public override void Interact(Player player) {
    }

    void OnTriggerEnter(Collider other) {
        Player player = GEN.GetComponentInParentOrChild<Player>(other.transform);
        if (player != null)
            player.DreamFadeIn(true, connectToScene, connectToDoor, true);
    }
}

public class TeleportSpecial : Teleporter {
    public GameObject specialObject;
    public bool useForce = false;
    public Vector3 specialOffset = Vector3.up;
    public Vector3 specialLookDir = Vector3.forward;
    public Vector3 force = Vector3.zero;

    public override void ArrivedAt() {
        base.ArrivedAt();
        if (specialObject != null) {
            var o = GameObject.Instantiate(specialObject);
            o.transform.position = transform.position + specialOffset;
            // The spawned object's forward is the reverse of specialLookDir.
            o.transform.forward = -specialLookDir;
        }
    }

    public override void PositionPlayer(Player player) {
        base.PositionPlayer(player);
        // Velocity is set after positioning, so the player leaves the door moving with force.
        if (useForce)
            player.SetVelocity(force);
    }

    void OnDrawGizmos() {
        GIZ.DrawX(transform.position + Vector3.up * 0.2f - transform.up * playerDist, 1, Color.red);
        if (specialLookDir.magnitude != 0)
            GIZ.DrawArrow(transform.position + specialOffset, transform.position + specialOffset + specialLookDir * 2, 1, Color.yellow);

    }
}
