/*
 * Animates a footprint through a repeating airborne, planting, grounded, lifting cycle, with each
 * state lasting its own duration from stateStart. Planting fades the sprite in, lowers it by
 * stepHeight and grows it by plantScale. Lifting fades it out, raises it and shrinks it by
 * liftScale. The parent Spin runs in every state except grounded, and Awake enters whatever
 * footState is already set.
 */
using UnityEngine;

public class StarFoot : MonoBehaviour {
	public enum FootState {airborne, planting, grounded, lifting}
	private SpriteRenderer sr;
	public FootState footState;
	public float plantScale = 0.25f;
	public float liftScale = 0.25f;
	public float stepHeight = 25f;
	public float airborneDuration = 4f;
	public float plantDuration = 0.2f;
	public float groundDuration = 4f;
	public float liftDuration = 0.5f;
	private float stateDuration = 4f;
	private Vector3 defaultScale, defaultPos;
	private float stateStart;
	private Spin spinner;

	void Awake() {
		spinner = GetComponentInParent<Spin>();
		sr = GetComponent<SpriteRenderer>();
		defaultScale = transform.localScale;
		defaultPos = transform.localPosition;
		SetState(footState);
	}

	public void SetState(FootState setAs) {
		stateStart = Time.time;
		switch(setAs) {
			case FootState.airborne:
				spinner.enabled = true;
				ColorPalette.SetMaterialAlpha(sr.material, 0f);
				// Matches the end of lifting. With both scales at 0.25 this is exactly
				// defaultScale, which is also where planting begins.
				transform.localScale = defaultScale + defaultScale * ( plantScale - liftScale );
				transform.localPosition = defaultPos + Vector3.up * stepHeight;
				stateDuration = airborneDuration;
			break;
			case FootState.planting:
				spinner.enabled = true;
				stateDuration = plantDuration;
			break;
			case FootState.grounded:
				spinner.enabled = false;
				ColorPalette.SetMaterialAlpha(sr.material, 1f);
				// With plantScale 0.25 this is 1.25 × defaultScale, the value planting ends on.
				transform.localScale = defaultScale + plantScale * defaultScale;
				transform.localPosition = defaultPos;
				stateDuration = groundDuration;
			break;
			case FootState.lifting:
				spinner.enabled = true;
				stateDuration = liftDuration;
			break;
		}
		footState = setAs;
	}

	void RunState() {
		switch(footState) {
			case FootState.airborne:
				Wait(FootState.planting);
						break;
			case FootState.planting:
				// Planting and Lifting draw before Wait, so the final frame uses clamped progress
				// 1 before the state switches.
				Planting();
				Wait(FootState.grounded);
						break;
			case FootState.grounded:
				Wait(FootState.lifting);
						break;
			case FootState.lifting:
				Lifting();
				Wait(FootState.airborne);
						break;
		}
	}

	float StateCompletion() {
		// Example: 0.1 s into a 0.2 s planting gives 0.5, which means half alpha and half the step
		// height.
		return Mathf.Clamp01( (Time.time - stateStart) / stateDuration );
	}

	bool IsFinished() {
		return Time.time - stateStart >= stateDuration;
	}

	void Wait(FootState nextState) {
		if(IsFinished()) {
			SetState(nextState);
		}
	}

	void Planting() {
		float progress = StateCompletion();
		ColorPalette.SetMaterialAlpha(sr.material, progress);
		transform.localScale = defaultScale + defaultScale * plantScale * progress;
		transform.localPosition = defaultPos + (Vector3.up * stepHeight) * (1f - progress);
	}

	void Lifting() {
		float progress = StateCompletion();
		ColorPalette.SetMaterialAlpha(sr.material, 1f - progress);
		transform.localScale = defaultScale + defaultScale * (plantScale - liftScale * progress);
		transform.localPosition = defaultPos + (Vector3.up * stepHeight) * progress;
	}

	void Update() {
		RunState();
	}

}
