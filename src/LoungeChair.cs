/*
 * Moves the player into and out of a seat using four states that Update dispatches. Interact
 * records the player and enters gettingIn. Move slides the player between two stored points over
 * transitionTime and then switches state. Sitting watches for the Special button or movement input
 * to get up. SetState toggles the player's rigidbody, sleepiness and chair sounds on each change.
 * startPosition and targetPosition are shared by the trips in and out, so leaving retraces the
 * path taken when sitting down.
 */
using System.Linq;
using UnityEngine;

public class LoungeChair : Interactable
{
    internal enum SeatState { nothing, gettingIn, sitting, leaving };
    internal SeatState seatState;
    internal Player p;
    CanvasEyes cEyes;
    /// <summary>
    /// Duration in seconds of each move into or out of the seat; Move uses it both to interpolate
    /// and to decide when the move is finished.
    /// </summary>
    internal const float transitionTime = 0.5f;
    static MyMath.AdjustValue q;
    Vector3 hv = Vector3.right + Vector3.forward;
    /// <summary>
    /// Ends of the current move; the leaving move passes them in swapped, so they must still hold
    /// the seating move's values when the player leaves.
    /// </summary>
    Vector3 targetPosition, startPosition = Vector3.zero;
    float startTime, startY;
    /// <summary>
    /// Null until the first transition records the effects; every later transition only resets this
    /// array.
    /// </summary>
    Effect[] transitionEffects;
    public float seatHeight = 0.25f;



    public override void Interact(Player player)
    {
        p = player;
        p.inTransition = true;
        startY = p.transform.position.y;
        SetState(SeatState.gettingIn);
        // The seat point is the chair's position raised by seatHeight; for example, a chair at y 1
        // with the default 0.25 places the player at y 1.25.
        StartTransition(p.transform.position, transform.position + (Vector3.up * seatHeight), 0);
        StopHighlight();
    }

    

    void StartTransition(Vector3 start, Vector3 target, float yTarget, bool yTargetRelative = true)
    {
        startTime = Time.time;
        startPosition = start;
        targetPosition = target;
        p.ResetBodyPos();
        p.body.localScale = MyMath.AdjustVector3(p.body.localScale, Mathf.Sign);
        // Effects added after this point have removeOnComplete off; the recorded set is replayed
        // later through ResetEffects.
        EffectManager.defaultBools.removeOnComplete = false;

        // set some effects for a Recording
        if (transitionEffects == null)
        {
            EffectManager.BeginRecording();
            Effect yPos = EffectManager.AddEffect(p.body, "MBehaviour", "localY");
            yPos.motion.DefineAsSinMotion_Timed(0.5f, 0.5f, 1);
            yPos.targetIsRelative = false;
            yPos.complete.DefineAsTimeLimit();

            Effect squish = EffectManager.AddEffect(p.body, "MBehaviour", "scaleY");
            squish.setValueAbsolutely = true;
            squish.motion.DefineAsSinMotion_Timed(0.25f, 0.5f, 1);
            squish.complete.DefineAsTimeLimit();

            // This call's effect is read back through latestAddedEffect rather than from a return
            // value.
            EffectManager.AddEffect(p.body, "MBehaviour", "scaleY", squish);
            Effect squish2 = EffectManager.latestAddedEffect;
            squish2.setValueAbsolutely = true;
            squish2.motion.DefineAsSinMotion_Timed(-0.5f, 0.2f, 1);
            squish2.complete.DefineAsTimeLimit();

            EffectManager.EndRecording();
            // Keeps the effects added between BeginRecording and EndRecording, so this branch runs
            // only once per chair.
            transitionEffects = EffectManager.recordedEffects.ToArray();
        }
        else
        {
            EffectManager.ResetEffects(transitionEffects);
        }
    }

    /// <summary>
    /// Runs the entry actions for a new state. Overrides replace it entirely, so they must assign
    /// seatState themselves, because Update dispatches on that field.
    /// </summary>
    internal virtual void SetState(SeatState setAs)
    {
        seatState = setAs;
        if(seatState == SeatState.nothing)
        {
            p.inTransition = false;
            // Hands the player back to the physics simulation once the chair no longer holds them.
            p.rig.isKinematic = false;
            p.rig.useGravity = true;
            p.StopFeelingSleepy();
        }
        else if(seatState == SeatState.gettingIn)
        {
            audioPlayer.PlaySoundAfterTime("chair_land_B", 1f, 0.375f);
            p.inTransition = true;
            // Kinematic with no gravity so the rigidbody does not fight the position that Move
            // writes each frame.
            p.rig.isKinematic = true;
            p.rig.useGravity = false;
        }
        else if(seatState == SeatState.sitting)
        {
            cEyes = p.StartFeelingSleepy();
        }
        else if(seatState == SeatState.leaving)
        {
            p.StopFeelingSleepy();
            audioPlayer.PlaySoundAfterTime("chair_land", 1, 0.375f);
        }
    }

    void Move(SeatState completionState)
    {
        // Linear interpolation by elapsed fraction: 0.25 s into a 0.5 s move gives 0.5, which is
        // halfway. Clamp01 holds the player at the target once time overruns.
        p.transform.position = startPosition + ((targetPosition - startPosition) * Mathf.Clamp01((Time.time - startTime) / transitionTime));
        p.ForceLastPositionUpdate();
        // By the frame this is true, the fraction is already clamped to 1, so the player sits
        // exactly on the target when the state changes.
        if (Time.time - startTime >= transitionTime)
            SetState(completionState);
    }

    internal virtual void Sitting()
    {
        if (Input.GetButtonDown("Special") && seatState == SeatState.sitting)
        {
            SetState(SeatState.leaving);
            // Passing the stored positions in swapped order walks the player back to where they
            // stood before sitting.
            StartTransition(targetPosition, startPosition, startY, false);
            StartHighlight();
        }
        float horiz = Input.GetAxis("Horizontal");
        float vert = Input.GetAxis("Vertical");
        // A summed absolute axis input of 0.1 or more jumps straight to nothing with no move;
        // horizontal 0.05 plus vertical 0.06 gives 0.11, which exits. This check follows the
        // Special check in the same call, so movement on that frame replaces leaving with nothing.
        if ((Mathf.Abs(vert) + Mathf.Abs(horiz)) >= 0.1f)
        {
            SetState(SeatState.nothing);
            StartHighlight();
        }
    }



	void Update()
    {
		switch(seatState)
        {
            case SeatState.nothing:
                break;
            case SeatState.gettingIn:
                Move(SeatState.sitting);
                break;
            case SeatState.sitting:
                Sitting();
                break;
            case SeatState.leaving:
                Move(SeatState.nothing);
                break;
        }
	}
}
