/*
 * Turns a ring of start and restart buttons about the z axis. A SelectCharacter press plays the
 * cycle sound, deactivates all buttons and keys, moves the target one step and swaps activeButts.
 * Update eases toward the target and, within 45 degrees, activates the new set and the keys.
 * Special presses the current set.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu : MonoBehaviour
{
	public List<Key> keys;
	public AudioPlayer cycleAudio;
	public AudioSource selectAudio;
	public Menu()
	{

	}
	
	Button[] activeButts;
	StartButton[] startButts;
	RestartButton[] restartButts;

	Vector3 targetEuler = Vector3.zero;
	Vector3 currentEuler = Vector3.zero;
	int lastDir = 0;
	float rotateSpeed = 240;

	void Start()
	{
		startButts = this.GetComponentsInChildren<StartButton>();
		restartButts = this.GetComponentsInChildren<RestartButton>();
		activeButts = startButts;
		ActivateButtons(true, false);
	}

	bool ReadyForInput(int inputDir)
	{
		// A repeat press in the same direction waits until under 45 degrees of turn remain; a
		// press in the other direction is taken at once.
		return lastDir != inputDir || (targetEuler - currentEuler).magnitude < 45;
	}

	void InputMonitor()
	{
		int newDir;
		if(Input.GetButtonDown("SelectCharacter"))
		{
			// Mathf.Sign returns 1 for 0, so an axis value of 0 gives -1.
			newDir = -(int)Mathf.Sign(Input.GetAxis("SelectCharacter"));
			if(ReadyForInput(newDir))
			{
				cycleAudio.PlaySoundSequentially(newDir, 1);

				ActivateButtons(false, false);
				ActivateKeys(false);
				RotateButtons(newDir);
			}
		}
		if(Input.GetButtonDown("Special"))
		{
			selectAudio.Play();
			PressButtons(activeButts);
		}
	}

	void PressButtons(Button[] butts)
	{
		foreach (Button b in butts)
			b.Press();
	}


	void ActivateButtons(bool startActive, bool restartActive)
	{
		foreach (StartButton b in startButts)
			b.SetActive(startActive);
		foreach (RestartButton b in restartButts)
			b.SetActive(restartActive);
	}

	void ActivateKeys(bool isActive)
	{
		foreach (Key key in keys)
			key.SetActive(isActive);
	}

	void RotateButtons(int dir)
	{
		targetEuler += Vector3.forward * rotationIncrement * dir;
		lastDir = dir;
		// Swaps sets by the first element's flag, so activeButts must not be empty.
		if (activeButts[0].isStartButton)
			activeButts = restartButts;
		else
			activeButts = startButts;
		StartRotate();
	}

	float rotationIncrement
	{
		// Integer division: 4 buttons give 90 degrees, 7 give 51.
		get { return 360 / (restartButts.Length + startButts.Length); }
	}

	void Rotate()
	{
		float dist = (targetEuler - currentEuler).magnitude;
		// The speed factor is 1.5 - dist / rotationIncrement: 120 degrees per second a full step
		// away, 360 at the target.
		currentEuler = Vector3.MoveTowards(currentEuler, targetEuler, Time.deltaTime * rotateSpeed * (1 - (dist / rotationIncrement) + 0.5f));
		transform.rotation = Quaternion.Euler(currentEuler);

		// This runs once a turn, on the first frame inside 45 degrees.
		if (!activated && ReadyForInput(lastDir))
		{
			activated = true;
			ActivateButtons(activeButts[0].isStartButton, !activeButts[0].isStartButton);
			selectAudio.Play();
			ActivateKeys(true);
		}
		if (currentEuler == targetEuler)
			EndRotate();
	}

	bool isRotating = false;
	bool activated = false;
	void StartRotate()
	{
		isRotating = true;
		activated = false;
	}
	void EndRotate()
	{
		isRotating = false;
	}

	void Update()
	{
		InputMonitor();

		if(isRotating)
			Rotate();
	}

}
