/*
 * Each frame, once the player is below this object's height and not already in transition, starts
 * a dream fade to returnScene at returnDoor; until a player exists, it keeps looking one up.
 */
using UnityEngine;

public class ReturnHeight : MonoBehaviour {

	public string returnScene = "cabin";
	public string returnDoor = "ReturnPoint";
	bool transfer = false;
	Player player;

    void Start()
    {
        player = Player.GetPlayer();
    }
    void Update()
    {
        if (player != null)
        {

            if (player.y < transform.position.y)
            {
                if (!player.inTransition)
                {
                    player.DreamFadeIn(true, returnScene, returnDoor, true);
                }
            }
        }
        else{
            player = Player.GetPlayer();
        }
    }
}
