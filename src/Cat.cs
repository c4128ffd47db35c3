/*
 * A denizen that squashes and stretches when interacted with, skips the base setup and ignores
 * player trigger events. The first Interact records two timed scale effects and keeps them; later
 * calls replay the same effects instead of creating new ones.
 */
using UnityEngine;

public class Cat : Denizen
{
    Effect[] effects;

    internal override void Initialize()
    {
    }

    public override void Interact(Player player)
    {
        if (effects == null)
        {
            EffectManager.BeginRecording();
            Effect squash = EffectManager.AddEffect(transform, "Cat", "scaleY");
            // Keeping the effect after its time limit is what lets ResetEffects replay it on later
            // interactions.
            squash.removeOnComplete = false;
            squash.motion.DefineAsSinMotion_Timed(-.2f, .1f, 1f);
            squash.complete.DefineAsTimeLimit();
            Effect stretch = EffectManager.AddEffect(transform, "Cat", "scaleX");
            stretch.removeOnComplete = false;
            stretch.motion.DefineAsSinMotion_Timed(.2f, .2f, 1f);
            stretch.complete.DefineAsTimeLimit();
            EffectManager.EndRecording();

            effects = EffectManager.recordedEffects.ToArray();
        }
        else
        {
            EffectManager.ResetEffects(effects);
        }
    }

    internal override void HandleTriggerEnter(Collider other)
    {
    }

    internal override void HandleTriggerExit(Collider other)
    {
    }
}
