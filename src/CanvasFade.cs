/*
 * Fades a full-screen image's alpha in and out, and when isTransferring is set it uses the fully
 * opaque moment to teleport the player to roomName and doorName. Update steps the alpha toward the
 * current target, and SetState applies the end alpha. SetState runs side effects only on two
 * changes: fadingIn to solid teleports, and fadingOut to clear updates the player's inTransition.
 * Awake begins with a fade out, so a scene opens with a reveal.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasFade : MonoBehaviour {
	public RectTransform fade;
	
	protected Image fImg;
	public bool isTransferring;
	public string roomName, doorName;

	protected Player _player;

	protected FadeState fState;
	protected enum FadeState {
		clear, fadingIn, solid, fadingOut
	}

	public float fadeInRate = 1, fadeOutRate = 1;

	public bool setPlayerTransition = true;

	void Awake() {
		fImg = fade.GetComponent<Image>();
		SetState(FadeState.fadingOut);
	}

	protected virtual void SetState(FadeState setAs) {
		FadeState statePrior = fState;
		fState = setAs;

		switch (fState) {
			case FadeState.clear:
				fImg.color = ColorPalette.SetAlpha(fImg.color, 0);
				if (statePrior == FadeState.fadingOut && isTransferring) {
					// With setPlayerTransition true the player leaves transition; with false it
					// stays in it.
					_player.inTransition = setPlayerTransition ? false : true;
					isTransferring = false;
                }
				break;
			case FadeState.solid:
				fImg.color = ColorPalette.SetAlpha(fImg.color, 1);
				if (statePrior == FadeState.fadingIn && isTransferring) {
					// isTransferring is left set here so that the later fade out can still release
					// the player.
					Door.Teleport(_player, roomName, doorName);
				}
				break;
		}
	}

	protected virtual void RunState() {
		switch (fState) {
			case FadeState.fadingIn:
				Fade(1, fadeInRate, FadeState.solid);
				break;
			case FadeState.fadingOut:
				Fade(0, fadeOutRate, FadeState.clear);
				break;
		}
	}

	public void FadeIn(Player player, float rate = 5) {
		fadeInRate = rate;
		_player = player;
		SetState(FadeState.fadingIn);
	}

	/// <summary>
	/// _player is not updated, so a transfer relies on the player stored by the earlier FadeIn.
	/// </summary>
	public void FadeOut(Player player, float rate = 5) {
		fadeOutRate = rate;
		SetState(FadeState.fadingOut);
	}
	
	protected void Fade(float target, float rate, FadeState setWhenDone) {
		float alpha = fImg.color.a;
		alpha = Mathf.MoveTowards(alpha, target, rate * Time.deltaTime);
		fImg.color = ColorPalette.SetAlpha(fImg.color, alpha);

		if (alpha == target) {
			SetState(setWhenDone);
		}
	}

	void Update() {
		RunState();
	}
}
