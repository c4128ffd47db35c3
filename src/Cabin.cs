/*
 * Drives a player body with a door and a hidden vortex. Pressing Special toggles a mode that
 * swings the door open and drops any held item. Once the door has finished opening, the vortex
 * flies into the camera, which starts a dream fade to the cabin's return point. Ending the mode,
 * by button or on arrival, sends the vortex back home, then closes the door with a wobble and
 * hides the vortex again. Landings on Surface-layer ground that is not too steep play a squash
 * effect.
 */
using UnityEngine;

public class Cabin : Player {
    Transform door;
    Transform vortex;
    Vector3 vDefaultPos;
    float transferTime = 3;
    float specialStart;
    bool returning;
    Effect openEffect;

    internal override void Initialize() {
        ModeUpdate += SelectionInput;
        ModeUpdate += DirectionInput;
        ModeUpdate += SpecialInput;
        base.Initialize();
        door = body.FindChild("Door");
        vortex = body.FindChild("Vortex");
        GEN.SetEnableRendererInChildren(false, vortex);
        vDefaultPos = vortex.transform.localPosition;
        // Physics.gravity is global, so this sets 34 units/s² downward for every rigidbody in the
        // scene, not only this one.
        Physics.gravity = -Vector3.up * 34;

    }

    internal override void SpecialInput() {
        if (Input.GetButtonDown("Special")) {
            if (!usingSpecial) {
                StartSpecial();
            }
            else {
                EndSpecial();
            }
        }
    }

    internal override void StartSpecial() {
        if (usingSpecial == false) {
            specialAudio.PlaySound("Door_Open");
            GEN.SetEnableRendererInChildren(true, vortex);
            usingSpecial = true;
            returning = false;
            specialStart = Time.time;
            var opener = EffectManager.AddEffect(door, "MBehaviour", "localEulerY");
            opener.removeOnComplete = true;
            opener.targetIsRelative = false;
            opener.setValueAbsolutely = true;
            opener.motion.DefineAsApproachMotion_Timed(135, 0.25f);
            opener.complete.DefineAsTimeLimit();
            openEffect = opener;
            // The drop uses the default throw, which pushes the item along this body's forward.
            if (holdSpot.hasItem()) {
                PutDownPickUp(holdSpot.GetItem(0));
            }
        }
    }

    internal override void EndSpecial() {
        if (usingSpecial) {
            specialAudio.PlaySound("Door_Close");
            usingSpecial = false;
            returning = true;
        }
    }

    public override bool PutDownPickUp(Pickup item, bool throwIt = true) {
        holdSpot.RemoveItem(item);
        if (throwIt) {
            item.PutDown(transform.forward);
        } else {
            item.PutDown(Vector3.zero);
        }

        return false;
    }

    void CloseDoor() {
        var closer = EffectManager.AddEffect(door, "MBehaviour", "localEulerY");
        closer.removeOnComplete = true;
        closer.targetIsRelative = false;
        closer.setValueAbsolutely = true;
        closer.motion.DefineAsApproachMotion_Timed(0, 0.1f);
        closer.complete.DefineAsTimeLimit();
        var rotateZ = EffectManager.AddEffect(door, "MBehaviour", "eulerZ", closer);
        rotateZ.removeOnComplete = true;
        rotateZ.motion.DefineAsSinMotion_Timed(15, 0.2f, 4);
        rotateZ.complete.DefineAsTimeLimit();
    }

    internal override void RunUpdate() {
        AnalyzeGround();
        ModeUpdate();

        // openEffect is assigned in StartSpecial together with usingSpecial, so it exists whenever
        // this branch runs; the vortex waits until the opening effect completes.
        if (usingSpecial && openEffect.isComplete) {
            vortex.forward = -(cam.transform.position - vortex.transform.position).normalized;
            // Speed is 120 / distance, with distance clamped to 0.1–5, so the vortex speeds up as
            // it closes in: 24 units/s at 5 away, 1200 at 0.1.
            var dist = Mathf.Clamp((cam.transform.position - vortex.transform.position).magnitude, 0.1f, 5);
            var target = cam.transform.position + cam.transform.forward * 0.2f;
            vortex.transform.position = Vector3.MoveTowards(vortex.transform.position, cam.transform.position + cam.transform.forward * 0.2f, Time.deltaTime * (120 / dist));
            // MoveTowards lands exactly on its target once within one step, so this exact
            // comparison succeeds.
            if (vortex.transform.position == target) {
                DreamFadeIn(true, "cabin", "ReturnPoint", true);
                // EndSpecial sets returning, so the following frames take the return branch.
                EndSpecial();
            }
        }
        else if (returning) {
            vortex.transform.localPosition = Vector3.MoveTowards(vortex.transform.localPosition, vDefaultPos, Time.deltaTime * 40);
            // Cleared only when the vortex sits exactly on its default local position, which then
            // closes the door and hides the vortex once.
            returning = !(vortex.transform.localPosition == vDefaultPos);
            if (!returning) {
                CloseDoor();
                GEN.SetEnableRendererInChildren(false, vortex);
            }
        }
    }

    internal override void AlignWithGround() {
        transform.up = Vector3.RotateTowards(transform.up, groundNormal, 5 * Time.deltaTime, 5 * Time.deltaTime);
    }

    internal override void HandleCollision(Collision other) {
        // A dot product above 0.2 accepts contact normals within about 78 degrees of straight up.
        if (!onGround && other.gameObject.layer == LayerMask.NameToLayer("Surface") && Vector3.Dot(other.contacts[0].normal, Vector3.up) > 0.2f) {
            Land(other.contacts[0].normal, Mathf.Clamp01(other.relativeVelocity.magnitude * 0.1f));
            // A vertical speed of 1 or more gives the full 0.1 squash; 0.5 gives 0.05.
            var landIntensity = Mathf.Clamp(Mathf.Abs(other.relativeVelocity.y), 0, 1);
            var squash = EffectManager.AddEffect(transform, "Cabin", "scaleY");
            squash.removeOnComplete = true;
            // Y squashes by 0.1 × landIntensity, while X and Z bulge by the same amount.
            squash.motion.DefineAsSinMotion_Timed(-0.1f * landIntensity, 0.2f, 1);
            squash.complete.DefineAsTimeLimit();
            var bulge = EffectManager.AddCopy(squash, "scaleX", false);
            bulge.motion.valueData.magnitude = -bulge.motion.valueData.magnitude;
            EffectManager.AddImitator(bulge, "scaleZ");
        }
    }

    internal override void DirectionInput() {
        hAxis = Input.GetAxis("Horizontal");
        vAxis = Input.GetAxis("Vertical");
        // GetAxis gradualy increases to 1 from 0 or higher than 1 to 1 so it needs to be sanitized like this
        p_hAxis = hAxis == 0 ? 0 : Mathf.Sign(hAxis);
        p_vAxis = vAxis == 0 ? 0 : Mathf.Sign(vAxis);
    }
}
