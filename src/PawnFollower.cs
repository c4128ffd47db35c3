/*
 * A follower that shows its eye sprites while following and hides them when it stops, while
 * ignoring stops that come by command.
 */
using UnityEngine;

public class PawnFollower : Follower
{
    SpriteEnabler eyeEnabler;

    void Start()
    {
        listenToCommands = false;
        eyeEnabler = GetComponentInChildren<SpriteEnabler>();
    }

    internal override void StartFollow(Transform follow, bool isPlayer)
    {
        eyeEnabler.SetEnabled(true);

        base.StartFollow(follow, isPlayer);
    }

    public override void StopFollow(bool correctTagalong = true, bool byCommand = false)
    {
        // Checked here too so the eyes stay on when the base would ignore a command stop.
        if (byCommand && !listenToCommands)
            return;

        eyeEnabler.SetEnabled(false);
        base.StopFollow(correctTagalong, byCommand);
    }
}
