/*
 * Animated eye sprite that grows and settles into a floating, pulsing loop when revealed and
 * shrinks with a wobble when hidden. Each set of effects is recorded once on first use and stored;
 * later calls pause the opposite set and reset the stored one instead of building it again.
 * ClearEffects removes both sets, and Kid calls it before destroying itself.
 */
using UnityEngine;

public class Eye : MBehaviour
{
    bool justValidated;
    Effect[] revealEffects;
    Effect[] hideEffects;

    Vector3 defaultLocalPosition;
    Vector3 defaultEuler;
    Vector3 defaultScale;

    Transform st;

    void Awake()
    {
        st = transform.FindChild("EyeSprite");
        // The sprite starts at zero width and height, and that zero scale is what defaultScale
        // captures, so every reveal grows the eye from nothing.
        st.localScale = new Vector3(0f, 0f, 1f);

        defaultLocalPosition = transform.localPosition;
        defaultEuler = st.localEulerAngles;
        defaultScale = st.localScale;
    }

    /// <summary>
    /// justValidated tells the caller whether the set was built on this call, so Hide and Reveal
    /// only reset a set that already existed.
    /// </summary>
    void ValidateHideEffects()
    {
        justValidated = false;

        if (hideEffects == null)
        {
            // Effects are recorded with removeOnComplete off so the stored arrays can still be
            // reset and replayed after they finish.
            EffectManager.defaultBools.removeOnComplete = false;
            EffectManager.BeginRecording();

            Effect width = EffectManager.AddEffect(st, "MBehaviour", "scaleX");
            width.targetIsRelative = false;
            width.motion.DefineAsApproachMotion_Timed(0f, 0.25f);
            width.complete.DefineAsTimeLimit();
            EffectManager.AddCopy(width, "scaleY");

            Effect blink = EffectManager.AddEffect(st, "MBehaviour", "eulerZ");
            blink.motion.DefineAsSinMotion_Timed(15f, 0.25f, 6f);
            blink.complete.DefineAsTimeLimit();

            EffectManager.EndRecording();

            hideEffects = EffectManager.recordedEffects.ToArray();

            justValidated = true;
        }
    }

    public void Hide()
    {
        if(revealEffects != null)
        {
            EffectManager.PauseEffects(revealEffects);
        }
        ValidateHideEffects();
        if (!justValidated)
        {
            EffectManager.ResetEffects(hideEffects);
        }
    }

    void ValidateRevealEffects()
    {
        justValidated = false;

        if(revealEffects == null)
        {
            EffectManager.defaultBools.removeOnComplete = false;
            EffectManager.BeginRecording();

            Effect width = EffectManager.AddEffect(st, "MBehaviour", "scaleX");
            width.targetIsRelative = false;
            width.motion.DefineAsApproachMotion_Timed(1f, 0.25f);
            width.complete.DefineAsTimeLimit();
            EffectManager.AddCopy(width, "scaleY");

            // The blink, float and pulse effects take an earlier effect as an extra argument;
            // float and pulse are perpetual, so the revealed eye keeps moving until it is paused
            // or removed.
            Effect blink = EffectManager.AddEffect(st, "MBehaviour", "scaleX", width);
            blink.motion.DefineAsSinMotion_Timed(0.75f, 0.2f, 1f);
            blink.complete.DefineAsTimeLimit(0.2f);

            EffectManager.AddCopy(blink, "scaleY");

            Effect floatup = EffectManager.AddEffect(transform, "Eye", "localY", blink);
            floatup.motion.DefineAsSinMotion(1f, 0.5f);
            floatup.complete.DefineAsPerpetual();
            
            Effect pulsate = EffectManager.AddEffect(st, "MBehaviour", "scaleX", blink);
            pulsate.motion.DefineAsSinMotion(1.25f, 0.05f);
            pulsate.complete.DefineAsPerpetual();

            pulsate = EffectManager.AddCopy(pulsate, "scaleY");
            // Opposite signs on the two pulse axes make the eye alternate between wide and tall.
            pulsate.motion.valueData.magnitude = -pulsate.motion.valueData.magnitude;

            EffectManager.EndRecording();

            revealEffects = EffectManager.recordedEffects.ToArray();
            
            justValidated = true;
        }
    }

    public void Reveal()
    {
        if(hideEffects != null)
        {
            EffectManager.PauseEffects(hideEffects);
        }
        // Position, rotation and scale are restored before the reveal effects run, undoing
        // whatever a hide left behind.
        transform.localPosition = defaultLocalPosition;
        st.localEulerAngles = defaultEuler;
        st.localScale = defaultScale;

        ValidateRevealEffects();

        if(!justValidated)
        {
            EffectManager.ResetEffects(revealEffects);
        }
    }

    public void ClearEffects()
    {
        if (revealEffects != null)
        {
            EffectManager.RemoveEffects(revealEffects);
        }
        if (hideEffects != null)
        {
            EffectManager.RemoveEffects(hideEffects);
        }
    } 

    // Update is called once per frame
    void Update()
    {

    }
}
