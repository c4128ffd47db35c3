/*
 * Calls SaveLoad.Restart, then loads the cabin scene when pressed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RestartButton : Button
{
	public RestartButton()
	{

	}
	public override void Press()
	{
		SaveLoad.Restart();
		SceneManager.LoadScene("cabin");

		base.Press();
	}
}
