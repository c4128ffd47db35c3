/*
 * Toggles a bed between two absolute Z rotations, 0 when open and 95 when closed; isOpen decides
 * which one each interaction plays. Each direction owns its own timed approach effect, which is
 * created on first use and reset on later uses, and both drive the same localEulerZ property.
 */
using UnityEngine;

public class MurphyBed_Cold : Interactable
{
    bool isOpen;
    Effect openEffect, closeEffect;
    Transform handle;

    void Start()
    {
        handle = transform.FindChild("Handle");
    }

    public override void Interact(Player player)
    {
        if(isOpen)
            Close();
        else
            Open();
    }

    void Open()
    {
        // The flag flips before the effect starts, so the next Interact plays the opposite
        // direction even while this motion is still running.
        isOpen = true;
        if (openEffect == null)
        {
            openEffect = EffectManager.AddEffect(transform, "MurphyBed_Cold", "localEulerZ");
            openEffect.targetIsRelative = false;
            openEffect.removeOnComplete = false;
            openEffect.setValueAbsolutely = true;
            openEffect.motion.DefineAsApproachMotion_Timed(0, 0.25f);
            openEffect.complete.DefineAsTimeLimit();
        }
        else
        {
            EffectManager.ResetEffects(openEffect);
        }
    }

    void Close()
    {
        isOpen = false;
        // Built only once; later closes reset the same effect instead of adding another one that
        // targets localEulerZ.
        if (closeEffect == null)
        {
            closeEffect = EffectManager.AddEffect(transform, "MurphyBed_Cold", "localEulerZ");
            closeEffect.targetIsRelative = false;
            closeEffect.removeOnComplete = false;
            closeEffect.setValueAbsolutely = true;
            closeEffect.motion.DefineAsApproachMotion_Timed(95, 0.25f);
            closeEffect.complete.DefineAsTimeLimit();
        }
        else
        {
            EffectManager.ResetEffects(closeEffect);
        }
    }
}
