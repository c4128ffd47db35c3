/*
 * Player variant that walks under normal forces and, during its special, switches to a drag-free
 * sliding mode that keeps its speed and drifts with slip. ModeUpdate and SetFacing are rewired
 * when the special starts and ends, and leaving it makes the duck jump if grounded. Each frame
 * RunUpdate analyses the ground, runs the mode handlers, aligns with the ground and drives
 * footstep sound and a wobbling sprite from ground speed, adding air drag while airborne.
 */
using UnityEngine;

public class Duck : Player
{
    public AudioPlayer quackAudio;
    public float specialSusceptible = 4f;
    public float airDrag = 4f;

    float walkVolume = 1f;
    Transform spriteTransform;
    float scaleProg;

    internal override void Initialize()
    {
        ModeUpdate += SelectionInput;
        ModeUpdate += DirectionInput;
        ModeUpdate += SpecialInput;
        ModeUpdate += ApplyForces;
        SetFacing = SetFacingFromAxis;
        base.Initialize();
    }

    internal override void Starter()
    {
        base.Starter();
        // The inspector volume is kept as the ceiling for WalkEffects, which sets the real volume
        // each frame from speed.
        walkVolume = footstepAudio.audioSrc.volume;
        footstepAudio.audioSrc.volume = 0f;
        footstepAudio.PlaySound(0, 0f);
        onGround = false;
        spriteTransform = body.FindChild("Sprite");
    }

    internal override void StartSpecial()
    {
        if (!usingSpecial)
        {
            rig.drag = 0f;
            usingSpecial = true;
            animator.Play("Special");
            slipSusceptible = specialSusceptible;
            ModeUpdate -= ApplyForces;
            ModeUpdate += ApplyForcesXSpeed;
            SetFacing = SetFacingFromVelocity;
        }
    }

    internal override void EndSpecial()
    {
        if (usingSpecial)
        {
            usingSpecial = false;
            rig.drag = defaultDrag;
            animator.Play("Idle");
            slipSusceptible = defaultSusceptible;

            ModeUpdate += ApplyForces;
            ModeUpdate -= ApplyForcesXSpeed;
            SetFacing = SetFacingFromAxis;

            Jump();
        }
    }

    void ApplyAirDrag()
    {
        // Removes airDrag * deltaTime of the horizontal velocity each frame; with airDrag 4 and a
        // 0.02 s frame that is 8% of the sideways speed, while vertical speed is left alone.
        Vector3 dragDir = -Vector3.ProjectOnPlane(rig.velocity, Vector3.up).normalized;
        float magnitude = Vector3.ProjectOnPlane(rig.velocity, Vector3.up).magnitude * airDrag * Time.deltaTime;
        rig.AddForce(magnitude * dragDir, ForceMode.VelocityChange);
    }

    internal override void HandleCollision(Collision other)
    {
        if (!onGround && other.gameObject.layer == LayerMask.NameToLayer("Surface"))
        {
            // Only Surface contacts whose normal is within about 78 degrees of straight up (dot
            // above 0.2) count as a landing.
            if(Vector3.Dot(other.contacts[0].normal, Vector3.up) > 0.2f)
            {
                // Landing strength grows with impact speed: at 10 units per second it is 0.5 *
                // 0.75 = 0.375, capped at 0.75 from 20 upward.
                Land(other.contacts[0].normal, Mathf.Clamp01(other.relativeVelocity.magnitude * 0.05f) * 0.75f);
                float landIntensity = Mathf.Clamp(Mathf.Abs(other.relativeVelocity.y), 0f, 1f);
                Effect landEffect = EffectManager.AddEffect(transform, "Player", "scaleY");
                landEffect.motion.DefineAsSinMotion_Timed(-landIntensity * 0.25f, 0.25f, 2f);
                landEffect.complete.DefineAsTimeLimit();
                landEffect = EffectManager.AddCopy(landEffect, "scaleX");
                // The X copy uses the opposite sign so the duck squashes on one axis while it
                // stretches on the other.
                landEffect.motion.valueData.magnitude = -landEffect.motion.valueData.magnitude;
            }
        }
    }

    void Jump()
    {
        if (onGround)
        {
            rig.AddForce(Vector3.up * 15f, ForceMode.Impulse);

            Effect jump = EffectManager.AddEffect(body, "MBehaviour", "scaleY");
            jump.removeOnComplete = true;
            jump.motion.DefineAsSinMotion_Timed(0.25f, 0.2f, 2f);
            jump.complete.DefineAsTimeLimit();

            quackAudio.PlaySound(0, 1f);
            oneShots.PlaySound("jump", 0.5f, 0);

            onGround = false;
        }
    }

    internal override void ApplySlip()
    {
        if (!usingSpecial)
        {
            base.ApplySlip();
        }
        else
        {
            Vector3 maxSlip = Vector3.ProjectOnPlane(slip * slipSusceptible, groundNormal) * 20f;
            // Only the part of the slip that points along the current velocity is applied, so
            // sliding drifts with the slope but never pushes against the motion.
            float driftAmount = Mathf.Clamp01(Vector3.Dot(rig.velocity.normalized, maxSlip.normalized));
            rig.AddForce(maxSlip * driftAmount * Time.deltaTime);
        }
    }

    void WalkEffects()
    {
        Vector3 rigVelocityInPlane = Vector3.ProjectOnPlane(rig.velocity, groundNormal);
        // At 20 units per second in the ground plane the volume is 0.5 of walkVolume and the pitch
        // 0.6; the steps are silent while airborne or sliding.
        float newVolume = Mathf.Clamp01(rigVelocityInPlane.magnitude * 0.025f);
        newVolume = (!onGround || usingSpecial) ? 0f : newVolume;
        footstepAudio.audioSrc.volume = newVolume * walkVolume;

        footstepAudio.audioSrc.pitch = 0.2f + (newVolume * 0.8f);

        scaleProg += Time.deltaTime * rigVelocityInPlane.magnitude;
        // The sprite's Y scale swings between 0.9 and 1.1 with a phase that advances with distance
        // covered, so the wobble stops when the duck does.
        spriteTransform.localScale = Vector3.forward + Vector3.right + ((1f - ((Mathf.Sin(scaleProg)) * 0.1f)) * Vector3.up);
    }

    internal override void RunUpdate()
    {
        AnalyzeGround();
        ModeUpdate();
        AlignWithGround();
        WalkEffects();

        if(!onGround)
        {
            ApplyAirDrag();
        }
    }
}
