/*
 * Keeps the lounge chair's movement and input handling but replaces its state actions. It drops
 * the sleepiness calls, so reaching the sitting state triggers nothing here.
 */
using UnityEngine;

public class NormalChair : LoungeChair
{
    internal override void SetState(SeatState setAs)
    {
        // The base SetState is never called, so this override must store the state that Update
        // dispatches on.
        seatState = setAs;
        if (seatState == SeatState.nothing)
        {
            p.inTransition = false;
            p.rig.isKinematic = false;
            p.rig.useGravity = true;
        }
        else if (seatState == SeatState.gettingIn)
        {
            audioPlayer.PlaySoundAfterTime("chair_land_B", 1f, 0.375f);
            // Unlike the base version, inTransition is not set here; LoungeChair.Interact already
            // set it to true before calling SetState.
            p.rig.isKinematic = true;
            p.rig.useGravity = false;
        }
        else if (seatState == SeatState.leaving)
        {
            audioPlayer.PlaySoundAfterTime("chair_land", 1, 0.375f);
        }
    }

    internal override void Sitting()
    {
        base.Sitting();
    }
}
