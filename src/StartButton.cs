/*
 * Loads the cabin scene when pressed, without calling SaveLoad.Restart.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

public class StartButton : Button
{
	public StartButton()
	{

	}
	public override void Press()
	{
		SceneManager.LoadScene("cabin");
		base.Press();
	}
}
