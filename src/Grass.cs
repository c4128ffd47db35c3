/*
 * Sways a blade in a repeating cycle timed by a Waiter: a twistWait pause, then a twistDuration
 * phase. In that phase the blade bends toward a random twist, wiggles around it, swings back, and
 * stretches along stretch and back. Start offsets the first pause by the blade's world z, so
 * blades 128 units apart share a phase while blades in between are staggered.
 */
using UnityEngine;

public class Grass : MonoBehaviour {
  private enum FlowerState { waiting, twisting }

  private Waiter _waiter;
  private FlowerState activeState;

  public float twistWait = 0.5f;
  public float twistDuration = 0.25f;
  public Vector3 twistMin = Vector3.up * 45;
  public Vector3 twistMax = Vector3.up * 90;
  public Vector3 wiggle = new Vector3(0f, 0f, 5f);
  public float minWiggles = 10f;
  public float maxWiggles = 20f;
  private float wiggles = 20f;
  public Vector3 stretch = Vector3.up;
  private float wiggleTime = 0.8f;
  private float nonWiggleTime { 
    get{
      return 1f - wiggleTime;
    }
  }
  private Vector3 twist = Vector3.zero;
  private Vector3 startEuler = Vector3.zero;
  private Vector3 startScale = Vector3.one;

	// Use this for initialization
	void Start () {
    _waiter = gameObject.GetComponent<Waiter>();
    if(_waiter == null){
      _waiter = gameObject.AddComponent<Waiter>();
    }
 
    startEuler = transform.localEulerAngles;
    startScale = transform.localScale;
    SetState(FlowerState.waiting);

    float waveDistanceAhead = 128; //a measure in world distance, the wave reoccurs every X units
    // For example, z = 200 gives 200/128 = 1.5625; the fractional part, 0.5625, becomes the first
    // pause's completion. A negative z uses its absolute value.
    float progressOn128 = (Mathf.Abs(transform.position.z)/waveDistanceAhead);
    float progressMod1 = progressOn128 - Mathf.Floor(progressOn128);
    _waiter.completion = progressMod1;
  }

  void SetState(FlowerState setAs){
    switch(setAs){
      case FlowerState.twisting:
        twist = twistMin + (twistMax-twistMin) * Random.value;
        // The wiggle count is drawn as a float, so a fractional number of half-waves is possible.
        wiggles = minWiggles + (maxWiggles-minWiggles) * Random.value;
				_waiter.StartWait(twistDuration);
        break;

      case FlowerState.waiting:
				_waiter.StartWait(twistWait);

        break;
    }

    activeState = setAs;
  }

  void RunState(FlowerState runState){
    switch(runState){
      case FlowerState.waiting:
        SetStateAfterWait(FlowerState.twisting);
        break;

      case FlowerState.twisting:
        Twist();
        Stretch();
        SetStateAfterWait(FlowerState.waiting);
        break;
    }
  }

  void SetStateAfterWait(FlowerState setAs){
    if(_waiter.isComplete){
      SetState(setAs);
    }
  }

  void Twist(){
		// With the defaults the bend window is 0.25 * (0.2/2) = 0.025 in the units completedOf
		// takes, and the wiggle window is 0.8.
		float angleProgress = _waiter.completedOf(twistDuration * (nonWiggleTime/2));
		float wiggleProgress = _waiter.completedOf(wiggleTime);

		//bend towards twist angle
    if(angleProgress < 1f){
      // Sin(progress * PI/2) eases the angle from the start to the full twist as angleProgress
      // goes from 0 to 1.
      transform.localRotation = Quaternion.Euler(startEuler + Mathf.Sin(angleProgress * Radians(0.5f)) * twist);
		//wiggle along twist angle
			} else if(wiggleProgress < 1f){
				// Each unit of wiggles is one half-wave of Sin, so the blade oscillates by up to
				// wiggle around the twisted angle.
				transform.localRotation = Quaternion.Euler(startEuler + twist + Mathf.Sin(wiggleProgress * Radians(wiggles)) * wiggle);
      //return to location
			} else {
        // Sin(completion * PI) returns 0 when the phase ends, bringing the blade back to
        // startEuler.
        transform.localRotation = Quaternion.Euler(startEuler + Mathf.Sin(_waiter.completion * Radians(1f)) * twist);
			}
  }

  void Stretch(){
    // The stretch peaks at one full stretch halfway through the phase and returns to startScale at
    // its end.
    transform.localScale = startScale + Mathf.Sin(_waiter.completion * Radians(1f)) * stretch;
  }
	
  float Radians(float waves){
		return waves*Mathf.PI;
	}

	// Update is called once per frame
	void Update () {
    RunState(activeState);
	}
}
