/*
 * Runs the closing screen fade: Start disables the player camera's own CanvasFade and takes over
 * its DreamFade image, then the fade waits while clear, fades to solid, saves and quits. SetState
 * stamps the time each clear or solid state begins, and RunState compares Time.time against those
 * stamps.
 */
using UnityEngine;

public class EndFade : CanvasFade {
	float endStart;
	float startStart;
	float endWait = 3f;
	float startWait = 8;

	void Awake() {
	}

	/// <summary>
	/// Needs a PlayerCamera with a Canvas/DreamFade child; fade and fImg must be set before
	/// SetState, which writes to fImg.
	/// </summary>
	void Start() {
		PlayerCamera pCam = FindObjectOfType<PlayerCamera>();
		CanvasFade cFade = pCam.GetComponent<CanvasFade>();
		cFade.enabled = false;

		Player p = Player.GetPlayer();
		p.inTransition = false;

		fade = pCam.transform.FindChild("Canvas").FindChild("DreamFade").GetComponent<RectTransform>();
		fImg = fade.GetComponent<UnityEngine.UI.Image>();
		SetState(FadeState.clear);
	}

	protected override void SetState(FadeState setAs) {
		fState = setAs;

		switch(fState) {
			case FadeState.clear:
				fImg.color = ColorPalette.SetAlpha(fImg.color, 0);
				startStart = Time.time;
				break;
			case FadeState.solid:
				fImg.color = ColorPalette.SetAlpha(fImg.color, 1);
				endStart = Time.time;
				break;
		}
		return;
	}

	protected override void RunState() {
		switch(fState) {
			case FadeState.fadingIn:
				base.Fade(1, fadeInRate, FadeState.solid);
				break;
			case FadeState.fadingOut:
				base.Fade(0, fadeOutRate, FadeState.clear);
				break;

			case FadeState.solid:
				// End
				if(Time.time - endStart >= endWait) {
					SaveLoad.Save();
					Application.Quit();
				}
				break;
			case FadeState.clear:
				// Start
				if(Time.time - startStart >= startWait) {
					SetState(FadeState.fadingIn);
				}
				break;
		}

		return;
	}
}
