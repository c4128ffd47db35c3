/*
 * A denizen that only drives the isHappy animation and ignores trigger events. When eaten, it
 * becomes invalid and shrinks away on a timed scale effect.
 */
using UnityEngine;

public class Grub : Denizen
{
    internal override void SetHappy(bool isHappy, bool sayingHi = true)
    {
        // Unlike the base version, this never touches the hello sprite.
        animator.SetBool("isHappy", isHappy);
    }

    internal override void HandleTriggerEnter(Collider other)
    {
    }

    internal override void HandleTriggerExit(Collider other)
    {
    }

    public override void PutDown(Vector3 direction)
    {
        base.PutDown(direction);
        SetHappy(false);
    }

    public void Eaten()
    {
        // Cleared first so a BirdNest stops treating it as food while it shrinks.
        isValid = false;
        Effect eat = EffectManager.AddEffect(transform, "Grub", "scale");
        eat.targetIsRelative = false;
        eat.destroyGameObj = true;
        eat.motion.DefineAsApproachMotion_Timed(0, .8f);
        eat.complete.DefineAsTimeLimit();
    }
}
