/*
 * Animates a piece relative to its starting local position. Each frame Update dispatches on the
 * current state, and in the chomping state it calls the RunChomp delegate. Start builds that
 * delegate from PositionChomp, plus the close-detection sound when an AudioPlayer is assigned.
 * Open moves toward openPos and Close toward the start, and both then switch to the state last
 * given to DeclareAfterState.
 */
using UnityEngine;

public class Chomp : MonoBehaviour {
	internal Vector3 defaultPos;
	public Vector3 openDistance = Vector3.up;
	internal float openRate = 5f;
	internal float closeRate = 10f;

	internal ChompState state = ChompState.chomping;
	internal ChompState afterState = ChompState.waiting;

	internal float chompProgress = 0f;
	internal float rateProgress = 0f;

	public AudioPlayer chompAudio;
	internal bool wasClosed = false;

	void Start () {
		defaultPos = transform.localPosition;
		// Assigning, rather than adding, replaces any earlier chain, so calling Start again cannot
		// stack a second PositionChomp.
		RunChomp = PositionChomp;

		if(chompAudio != null)
			RunChomp += PlayChompAudio;
	}

	internal Vector3 openPos{
		get{
			return defaultPos + openDistance;
		}
	}

	public enum ChompState {
		closing, opening, waiting, jitter, chomping
	}

	public virtual void SetState(ChompState setAs){
		state = setAs;
	}

	internal virtual void RunState(){
		// Only the opening and chomping states act here, so closing, waiting and jitter leave the
		// piece where it is.
		switch(state){
			case ChompState.opening:
				Open();
				break;
			case ChompState.chomping:
				Chomping();
				break;
		}
	}
	public void StartChomp(){
		SetState(ChompState.chomping);
	}

	public void StopChomp(){
		SetState(ChompState.waiting);
	}

	internal virtual void Open(){
		transform.localPosition = Vector3.MoveTowards(transform.localPosition, defaultPos+openDistance, openRate * Time.deltaTime);

		// MoveTowards returns the target exactly once it is within reach, so this exact equality
		// is what ends the opening.
		if(transform.localPosition == defaultPos + openDistance){
			SetState(afterState);
		}
	}

	internal virtual void Close(){
		transform.localPosition = Vector3.MoveTowards(transform.localPosition, defaultPos, closeRate * Time.deltaTime);

		if(transform.localPosition == defaultPos){
			SetState(afterState);
		}
	}

	public void DeclareAfterState(ChompState declareAs = ChompState.waiting){
		afterState = declareAs;
	}
	internal delegate void ChompUpdater();
	//can add(+=) or remove(-=) from ChompUpdater
	internal ChompUpdater RunChomp;
	internal void PositionChomp(){
		rateProgress += Time.deltaTime * 2f;
		// The bite speed swings with sin(rateProgress). When that sine is negative, chompProgress
		// runs backwards, so the bite pace rises, falls and briefly reverses.
		chompProgress += Time.deltaTime * Mathf.Sin(rateProgress) * 20f;

		// Abs(Sin) keeps the offset between 0 and 1 times openDistance. For example, chompProgress
		// = PI/2 puts the piece fully at openPos, and 0 or PI puts it at defaultPos.
		transform.localPosition = defaultPos + Mathf.Abs(Mathf.Sin(chompProgress)) * openDistance;
	}

	internal virtual void PlayChompAudio(){
		float checkY = defaultPos.y + openDistance.y*0.2f;

		// The sound plays once when y drops below 20% of the opening height above the start. It is
		// re-armed only after y rises back above that line, so resting near the threshold cannot
		// retrigger it.
		if(!wasClosed){
			if(transform.localPosition.y < checkY){
				chompAudio.PlayRandomSound(2f);
				wasClosed = true;
			}
		} else{
			if(transform.localPosition.y > checkY){
				wasClosed = false;
			}
		}
	}

	internal virtual void Chomping(){
		RunChomp();
	}

	void Update () {
		RunState();
	}
}
