/*
 * Stops the player's followers before the usual unlock and spawn.
 */
using UnityEngine;

public class CrystalAltar : Altar 
{
    public override void Unlock()
    {
        Player player = Player.GetPlayer();
        player.StopFollowers(false);
        base.Unlock();
    }
}
