/*
 * Default player character that picks up and drops items with its special, cycles through the
 * character roster, and idles with random glitches and waves. Initialize registers the per-frame
 * handlers in ModeUpdate, and RunUpdate runs them between ground analysis and ground alignment. A
 * child Eye is revealed while an item is held, and its effects are cleared before the kid is
 * destroyed.
 */
using UnityEngine;

public class Kid : Player
{
    float lastGlitch;
    float glitchWait;

    float startWaiting;
    float waveWait;
    bool waiting;
    bool _waving;

    /// <summary>
    /// Setting waving also drives the animator's Waving flag, so the two stay in step.
    /// </summary>
    private bool waving { get { return _waving; } set { _waving = value; animator.SetBool("Waving", value); } }
    Eye eye;

    public AudioSource waveAudio;
    public AudioPlayer hiAudio;
    public AudioPlayer exertAudio;
    PlayAudioFromAnimation animationAudio;

    float waveVolume = 1f;

    internal override void Initialize()
    {
        SetGlitchInterval();
        SetWaveInterval();
        waveVolume = waveAudio.volume;
        ModeUpdate += SelectionInput;
        ModeUpdate += DirectionInput;
        ModeUpdate += SpecialInput;
        ModeUpdate += ApplyForces;
        ModeUpdate += Glitchy;
        ModeUpdate += Waver;
        SetFacing = SetFacingFromAxis;
        eye = gameObject.GetComponentInChildren<Eye>();
        animationAudio = body.GetChild(0).GetComponent<PlayAudioFromAnimation>();

        // A kid that already holds something when it starts begins in holding mode with the eye
        // shown.
        if(GetHeldObject() != null)
        {
            eye.Reveal();
            usingSpecial = true;
        }

        base.Initialize();
    }

    internal override void SpecialInput()
    {
        if (Input.GetButtonDown("Special"))
        {
            if (!usingSpecial)
            {
                StartSpecial();
            }
            else
            {
                EndSpecial();
            }
        }
    }

    internal override void StartSpecial()
    {
        animator.Play("Special");
        // The interaction attempt decides the mode: if an item ended up in holdSpot the kid holds
        // it, otherwise StopFollowers(true) runs instead.
        AttemptInteract();
        exertAudio.PlayRandomSound(1f, 0);
        StopWaving();

        if (holdSpot.hasItem())
        {
            specialAudio.PlaySound(0, 0.35f);
            usingSpecial = true;
            eye.Reveal();
        }
        else
        {
            StopFollowers(true);
        }
    }

    internal override void EndSpecial()
    {
        usingSpecial = false;

        if (holdSpot.hasItem())
        {
            animator.Play("Special");
            // Only the first held item is dropped, passing throwOnDrop, and then removed from
            // holdSpot.
            PutDownPickUp(holdSpot.GetItem(0), throwOnDrop);
            specialAudio.PlaySound(1, 0.35f);
            holdSpot.RemoveItem(0);
            eye.Hide();
        }
    }

    internal override void HandleCollision(Collision other)
    {
        if (!onGround && other.gameObject.layer == LayerMask.NameToLayer("Surface"))
        {
            if (Vector3.Dot(other.contacts[0].normal, Vector3.up) > 0.2f)
            {
                Land(other.contacts[0].normal, Mathf.Clamp01(other.relativeVelocity.magnitude * 0.05f) * 0.75f);
            }
        }
    }

    internal override void SelectionInput()
    {
        if(Input.GetButtonDown("SelectCharacter"))
        {
            // The axis direction is inverted into a ring step: a positive axis gives -1 and a
            // negative one gives 1, and since Mathf.Sign treats 0 as positive, 0 also gives -1.
            int delta = -(int)Mathf.Sign(Input.GetAxis("SelectCharacter"));
            CycleCharacter(delta);
            cycleAudio.PlaySoundSequentially(delta, 0.5f);
        }
        else if(CharacterSelect.isChoosing && Input.GetButtonDown("Special"))
        {
            // Confirms the ring's current choice only while a selection is open, passing the kid
            // itself as the player to be replaced.
            CharacterSelect.ChooseCurrent(this);
            oneShots.PlaySound("cycle_select");
        }
    }

    void SetGlitchInterval()
    {
        lastGlitch = Time.time;
        // Integer Random.Range excludes its upper bound, so the wait is 5 to 9 whole seconds; the
        // wave interval works the same way.
        glitchWait = Random.Range(5, 10);
    }

    void Glitchy()
    {
        if (Time.time - lastGlitch > glitchWait)
        {
            if (!usingSpecial && !GEN.isAnimationCurrent(animator, "Special"))
            {
                animator.Play("Glitch");
                oneShots.PlaySound("kid_glitch");
                // The wave sound is muted and paused during a glitch; Waver ramps it back toward
                // waveVolume at one unit per second once the glitch animation ends.
                waveAudio.volume = 0f;
                waveAudio.Pause();
            }
            SetGlitchInterval();
        }
    }

    void SetWaveInterval()
    {
        startWaiting = Time.time;
        waveWait = Random.Range(5, 10);
    }

    void StopWaving()
    {
        waving = false;
        waiting = false;
        waveAudio.Stop();
        hiAudio.Stop();
    }

    /// <summary>
    /// Idle wave sequence: once the kid is nearly still with no input, a random wait starts; if it
    /// runs out with input still near zero and no special, the kid waves and says hi, and moving at
    /// 0.1 or faster stops the wave.
    /// </summary>
    void Waver()
    {
        if(waving)
        {
            if(rig.velocity.magnitude >= 0.1f)
            {
                StopWaving();
            }
            else if(waveAudio.volume != 1f && !GEN.isAnimationCurrent(animator, "Glitch"))
            {
                waveAudio.volume = Mathf.MoveTowards(waveAudio.volume, waveVolume, Time.deltaTime);
                if(!waveAudio.isPlaying)
                {
                    waveAudio.UnPause();
                }
            }
        }
        else if(waiting && Time.time - startWaiting > waveWait && inputWeight < 0.05f && !usingSpecial)
        {
            waveAudio.Play();
            hiAudio.PlaySound(0, 1f);
            waving = true;
            animator.Play("Wave");

            waiting = false;
        }
        else if(!waiting)
        {
            if (rig.velocity.magnitude <= 0.5f && inputWeight < 0.05f)
            {
                waiting = true;
                SetWaveInterval();
            }
        }
    }

    internal override void RunUpdate()
    {
        AnalyzeGround();
        ModeUpdate();
        AlignWithGround();

        // Animation-driven sounds can play only while grounded.
        animationAudio.canPlay = onGround;
    }

    public override void DestroySelf()
    {
        // The eye's recorded effects are removed before the base destruction runs.
        eye.ClearEffects();
        base.DestroySelf();
    }
}
