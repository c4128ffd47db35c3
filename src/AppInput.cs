/*
 * Per-frame handling of Cancel, mouse clicks and Ctrl+G: Cancel frees a locked cursor, otherwise
 * quits when windowed, and leaves fullscreen; a left click locks the cursor again.
 */
using UnityEngine;

public class AppInput : MonoBehaviour 
{ 
	void Update () 
	{ 
		if (Input.GetButtonDown("Cancel"))
		{
			if (Cursor.lockState == CursorLockMode.Locked)
			{
				Cursor.lockState = CursorLockMode.None;
			}
			else
			{ if (!Screen.fullScreen){ Application.Quit(); } }
            // This runs after the quit check, so in fullscreen a Cancel press only leaves
            // fullscreen, and a later press can quit.
            if (Screen.fullScreen == true){ Screen.fullScreen = false; }
		} 

        if (Input.GetMouseButtonDown(0)){ Cursor.lockState = CursorLockMode.Locked; }

        //Ctrl+G teleports the player to the grid scene
        if (Input.GetKeyDown(KeyCode.G) && Input.GetKey(KeyCode.LeftControl))
        {
            Player player = Player.GetPlayer();
            if (player != null)
            { 
                Door.Teleport(player, "grid", "FromRoad"); 
            }
        }
	}
}
