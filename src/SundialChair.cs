/*
 * A chair that makes the sundial watch its transform once the player is seated and stops it on
 * leaving. Its SetState skips the rigidbody and sound handling of both parents and changes only
 * inTransition, when the state becomes nothing.
 */
using UnityEngine;

public class SundialChair : NormalChair
{
    public WatchTarget sundial;

    internal override void SetState(SeatState setAs)
    {
        seatState = setAs;
        if (seatState == SeatState.nothing)
        {
            p.inTransition = false;
        }
        else if (seatState == SeatState.gettingIn)
        {
        }
        else if (seatState == SeatState.sitting)
        {
            sundial.StartWatching(transform);
        }
        else if (seatState == SeatState.leaving)
        {
            sundial.StopWatching();
        }
    }
}
