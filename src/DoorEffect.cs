/*
 * Drives a door that turns about its local Y axis on each interaction, toggling open and closed,
 * or jostling in place if it is locked. The effects are built on first use and kept; later uses
 * replay them with ResetEffects, and the matching sound plays in either path. Open records the
 * time, and when closeSelf is set Update closes the door after openFor seconds. With hasPortal, a
 * Teleporter and its collider are switched on while the door is open and off when it closes, and
 * the portal audio fades.
 */
using UnityEngine;

public class DoorEffect : Interactable
{
    delegate void Updater();

    public bool isLocked;
    public bool isOpen;
    Effect openEffect;
    Effect lockedEffect;
    Effect[] closeEffects;

    public float lockedRange = -5;
    public float openTarget = 110;
    public float closedTarget = 45;
    public float lockTime = .25f;
    public float openTime = 1f;
    public float closeTime = .25f;

    public bool closeSelf;
    public float openFor = 6;

    public bool hasPortal;

    /// <summary>
    /// Chosen once in Start, CloseDoor when closeSelf is set and Empty otherwise, so changing
    /// closeSelf afterwards has no effect.
    /// </summary>
    Updater UpdateDoor;
    float openedAt;

    Teleporter portal;
    public AudioPlayer pAudio;

    void Start()
    {
        if (closeSelf)
        {
            UpdateDoor = CloseDoor;
        }
        else
        {
            UpdateDoor = Empty;
        }

        if (hasPortal)
        {
            // Expects the door's parent to have a child named Portal whose first child carries the
            // Teleporter; pAudio falls back to the AudioPlayer on Portal itself.
            Transform bit = transform.parent.FindChild("Portal").GetChild(0);
            portal = bit.GetComponent<Teleporter>();

            if (pAudio == null)
            {
                pAudio = bit.parent.GetComponent<AudioPlayer>();
            }
        }
    }

    void Empty()
    {
    }

    void CloseDoor()
    {
        // Example: openFor 6 and opened at time 10 means an open door closes from time 16 on;
        // isOpen is checked because a locked attempt also sets openedAt.
        if (Time.time - openedAt >= openFor && isOpen)
        {
            Close();
        }
    }

    /// <summary>
    /// Returns false after creating the effect for the current lock state and playing its sound, or
    /// true when that effect already exists so Open replays it. Each lock state builds its own
    /// effect once.
    /// </summary>
    bool ValidateOpenEffects()
    {
        if (isLocked && lockedEffect == null)
        {
            audioPlayer.PlaySound("Door_Jostle", 1f, 0);

            lockedEffect = EffectManager.AddEffect(transform, "DoorEffect", "localEulerY");
            lockedEffect.targetIsRelative = lockedEffect.removeOnComplete = false;
            lockedEffect.setValueAbsolutely = true;
            lockedEffect.motion.DefineAsSinMotion_Timed(lockedRange, lockTime, 1f);
            lockedEffect.complete.DefineAsTimeLimit();
            return false;
        }
        else if (!isLocked && openEffect == null)
        {
            audioPlayer.PlaySound("Door_Open", 1f, 0);

            openEffect = EffectManager.AddEffect(transform, "DoorEffect", "localEulerY");
            openEffect.targetIsRelative = openEffect.removeOnComplete = false;
            openEffect.motion.DefineAsApproachMotion_Timed(openTarget, openTime);
            openEffect.complete.DefineAsTimeLimit();
            return false;
        }

        return true;
    }

    bool ValidateCloseEffects()
    {
        if (closeEffects == null)
        {
            audioPlayer.PlaySound("Door_Close", 1f, 0);

            EffectManager.BeginRecording();

            Effect eClose = EffectManager.AddEffect(transform, "DoorEffect", "localEulerY");
            eClose.targetIsRelative = eClose.removeOnComplete = false;
            eClose.motion.DefineAsApproachMotion_Timed(closedTarget, closeTime);
            eClose.complete.DefineAsTimeLimit();

            Effect sqShrink = EffectManager.AddEffect(transform, "DoorEffect", "scaleZ", new Effect[] { eClose });
            sqShrink.setValueAbsolutely = true;
            sqShrink.removeOnComplete = false;
            sqShrink.motion.DefineAsSinMotion_Timed(10f, .1f, 1f);
            sqShrink.complete.DefineAsTimeLimit();
            
            EffectManager.EndRecording();

            // The close turn and the squash are kept together so Close can replay them as one set.
            closeEffects = EffectManager.recordedEffects.ToArray();

            return false;
        }

        return true;
    }

    public override void Interact(Player player)
    {
        if (!isOpen)
        {
            Open();
        }
        else
        {
            Close();
        }
    }

    void EnablePortal(bool setEnabled)
    {
        portal.enabled = setEnabled;
        portal.transform.GetComponent<BoxCollider>().enabled = setEnabled;
        if (setEnabled)
        {
            pAudio.PlaySound(0, 0);
            pAudio.StartFade(1, .2f);
        }
        else
        {
            pAudio.StartFade(0, .2f, true);
        }
    }

    void Open()
    {
        if (ValidateOpenEffects())
        {
            if (isLocked)
            {
                audioPlayer.PlaySound("Door_Jostle", 1f, 0);

                EffectManager.ResetEffects(lockedEffect);
            }
            else if (!isLocked)
            {
                audioPlayer.PlaySound("Door_Open", 1f, 0);

                EffectManager.ResetEffects(openEffect);
            }
        }

        // A locked attempt leaves isOpen false, so the next Interact tries to open again rather
        // than close.
        isOpen = !isLocked;

        openedAt = Time.time;

        if (isOpen && hasPortal)
            EnablePortal(true);
    }

    void Close()
    {
        if (ValidateCloseEffects())
        {
            audioPlayer.PlaySound("Door_Close", 1f, 0);

            EffectManager.ResetEffects(closeEffects);
        }

        isOpen = false;

        // The portal is disabled on every close, even if it was never enabled.
        if (hasPortal)
            EnablePortal(false);
    }

    void Update()
    {
        UpdateDoor();
    }
}
