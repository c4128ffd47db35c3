/*
 * Animates a pair of UI eyelids that close and open as mirror images, because the lower lid is
 * always placed at the negated position of the upper. StartFeelingSleepy and StopFeelingSleepy
 * only set a state, and each Update then moves the upper lid toward that state's target. When the
 * lid arrives, the state advances and a callback runs. Closing at -75 starts the player's dream
 * fade, and reopening to the starting gap clears the player's inTransition flag. SnapAwake and
 * SnapClosed place the lids at once and run no callback.
 */
using UnityEngine;

public class CanvasEyes : MonoBehaviour {
	public RectTransform upperEyelid, lowerEyelid;
	float gap, defaultGap;

	public bool isAsleep { get { return sleepState == SleepState.asleep; } }
	const float sleepRate = 60f, awakeRate = 640f;
	float startTime;
	Player _player;
	bool _setPlayerTransition = true;
	delegate void CompletionCall();
	SleepState sleepState;
	enum SleepState {
		awake, sleepy, asleep, wakingUp
	}

	void Awake() {
		// The open position comes from the upper lid's position at Awake, so SnapAwake and waking
		// up return to the layout the lids were given in the scene.
		gap = upperEyelid.anchoredPosition.y;
		defaultGap = gap;
	}

	public void StartFeelingSleepy(Player player) {
		startTime = Time.time;
		sleepState = SleepState.sleepy;

		_player = player;
	}

	public void StopFeelingSleepy(bool setPlayerTransition = true) {
		startTime = Time.time;
		sleepState = SleepState.wakingUp;
		_setPlayerTransition = setPlayerTransition;
	}

	public void SnapAwake() {
		sleepState = SleepState.awake;
		upperEyelid.anchoredPosition = Vector3.up * defaultGap;
		lowerEyelid.anchoredPosition = -upperEyelid.anchoredPosition;
	}

	public void SnapClosed() {
		sleepState = SleepState.asleep;
		upperEyelid.anchoredPosition = Vector3.up * -75f;
		lowerEyelid.anchoredPosition = -upperEyelid.anchoredPosition;
	}


	void ApproachTargetHesitantly(float t, float rate, SleepState completeState, CompletionCall callOnComplete) {
		// mult grows with distance, from 0.75 at the target to 1.75 at 250 units or more. Example:
		// 100 units away gives 1.15; with sin(Time.time) = 0.5 the factor is 0.675, so rate 60
		// becomes 40.5 units per second, and the speed pulses over time.
		float mult = Mathf.Clamp01(Mathf.Abs(upperEyelid.anchoredPosition.y - t) / 250) + 0.75f;
		ApproachTarget(t, rate * (Mathf.Abs(Mathf.Sin(Time.time) * mult) + 0.1f), completeState, callOnComplete);
	}

	void ApproachTarget(float t, float rate, SleepState completeState, CompletionCall callOnComplete) {
		upperEyelid.anchoredPosition = Vector3.MoveTowards(upperEyelid.anchoredPosition, Vector3.up * t, Time.deltaTime * rate);
		lowerEyelid.anchoredPosition = -upperEyelid.anchoredPosition;

		// Exact equality works because MoveTowards returns the target itself once it is within one
		// step.
		if (upperEyelid.anchoredPosition.y == t) {
			sleepState = completeState;
			callOnComplete();
		}
	}


	void Nothing() { }

	void WakeUp() {
		// Waking that starts from StopFeelingSleepy(false), or before any StartFeelingSleepy,
		// leaves the player's flag untouched.
		if (_player != null && _setPlayerTransition) {
			_player.inTransition = false;
		}
	}

	void TeleportToGraveyard() {
		Door.Teleport(_player, "graveyard", "WakePoint");
	}

	void NotifyDreamFade() {
		_player.DreamFadeIn(true, "graveyard", "WakePoint", true);
	}

	void RunState() {
		switch (sleepState) {
			case SleepState.sleepy:
				ApproachTargetHesitantly(-75, sleepRate, SleepState.asleep, NotifyDreamFade);
				break;
			case SleepState.wakingUp:
				ApproachTarget(defaultGap, awakeRate, SleepState.awake, WakeUp);
				break;
			case SleepState.asleep:
				break;
			default:
				break;
		}
	}

	void Update() {
		RunState();
	}
}
