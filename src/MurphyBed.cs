/*
 * Swings a bed and its handle open with two rotation effects, which are built on the first
 * interaction and kept afterwards. Later interactions replay both only once the handle effect has
 * finished, so a press in mid-swing reaches only the base Interact.
 */
using UnityEngine;

public class MurphyBed : Interactable
{
    Effect openEffect, handleEffect;
    Transform handle;

    void Start()
    {
        // The handle child must exist before the first Interact, which animates it.
        handle = transform.FindChild("Handle");
    }

	public override void Interact(Player player)
    {
        if(openEffect == null)
        {
            openEffect = EffectManager.AddEffect(transform, "MurphyBed", "localEulerZ");
            openEffect.targetIsRelative = false;
            openEffect.removeOnComplete = false;
            openEffect.setValueAbsolutely = true;
            openEffect.motion.DefineAsSinMotion_Timed(-5f, 0.35f, 1.0f);
            openEffect.complete.DefineAsTimeLimit();

            handleEffect = EffectManager.AddEffect(handle, "MBehaviour", "localEulerZ");
            // The chained assignment clears both targetIsRelative and removeOnComplete.
            handleEffect.targetIsRelative = handleEffect.removeOnComplete = false;
            handleEffect.setValueAbsolutely = true;
            handleEffect.motion.DefineAsSinMotion_Timed(15, 0.3f, 1.0f);
            handleEffect.complete.DefineAsTimeLimit();
        }
        else if(handleEffect.isComplete)
        {
            // Replays the two kept effects rather than building new ones.
            EffectManager.ResetEffects(openEffect, handleEffect);
        }

        base.Interact(player);

    }
}
