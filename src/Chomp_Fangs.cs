/*
 * Reuses the base movement but starts waiting and adds two bite modes. Chomping bites along
 * chompDistance from the start with sound, and jitter trembles quickly along jitterDistance around
 * openPos. It also runs the closing state through the base Close. SetState resets the bite phase
 * and picks the speed only when the state actually changes.
 */
using UnityEngine;

public class Chomp_Fangs : Chomp {
	public Vector3 chompDistance = Vector3.forward;
	public Vector3 jitterDistance = Vector3.forward * 0.25f;
	float rateAccel = 2f;
	float chompRate = 20f;

	void Start () {
		defaultPos = transform.localPosition;
		SetState(ChompState.waiting);
	}

	/// <summary>
	/// The same ramping, abs-sine bite as the base, but around any base position and size. The
	/// speeds come from the fields that SetState set for the current mode.
	/// </summary>
	internal virtual void ChompingGeneric(Vector3 basePos, Vector3 biteSize, bool playAudio=false){
		rateProgress += Time.deltaTime * rateAccel;
		chompProgress += Time.deltaTime * Mathf.Sin(rateProgress) * chompRate;

		transform.localPosition = basePos + Mathf.Abs(Mathf.Sin(chompProgress)) * biteSize;
    
    if(playAudio)
      ChompAudio(basePos, biteSize);
	}

  void ChompAudio(Vector3 basePos, Vector3 biteSize){
		if(chompAudio != null){
			// The base hysteresis is applied on z instead of y. The sound plays when z passes 20%
			// of biteSize.z beyond basePos and is re-armed once z falls back below it.
			float checkZ = basePos.z + biteSize.z*0.2f;

			if(!wasClosed){
				if(transform.localPosition.z > checkZ){
					chompAudio.PlayRandomSound(2f);
					wasClosed = true;
				}
			} else{
				if(transform.localPosition.z < checkZ){
					wasClosed = false;
				}
			}
		}
  }

	public override void SetState(ChompState setAs){
		if(setAs != state){
			rateProgress = 0f;
			// Starting at PI/2 makes Abs(Sin) equal 1, so a new bite or jitter begins at its full
			// offset.
			chompProgress = Mathf.PI/2f;

			switch(setAs){
				case ChompState.chomping:
					// Jitter uses three times the chomping rate (60 against 20). Other states
					// leave the previous rates in place.
					rateAccel = 2; chompRate = 20f; break;
				case ChompState.jitter:
					rateAccel = 2; chompRate = 60f; break;
			}

			state = setAs;
		}
	}

	internal override void RunState(){
		switch(state){
			case ChompState.opening:
				Open();
				break;
			case ChompState.closing:
				Close();
				break;
			case ChompState.chomping:
				ChompingGeneric(defaultPos, chompDistance, playAudio: true);
				break;
			case ChompState.jitter:
				ChompingGeneric(openPos, jitterDistance);
				break;
		}
	}
}
