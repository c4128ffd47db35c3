/*
 * Repeatedly twists the object's local rotation in two phases. It waits twistWait seconds, then
 * over twistDuration rotates away from the current angles by a random amount between twistMin and
 * twistMax, reversing direction on every twist. A Waiter, added if absent, times both phases.
 * Update calls whichever phase delegate SetState chose last, and each phase switches to the other
 * once the Waiter completes.
 */
using UnityEngine;

public class Flower : MonoBehaviour {
  private enum FlowerState { waiting, twisting }
  private delegate void StateBehaviour();

  private Waiter _waiter;
  StateBehaviour _CurrentBehaviour;
  private FlowerState activeState;

  public float twistWait = 0.5f;
  public float twistDuration = 0.25f;
  public Vector3 twistMin = Vector3.up * 45;
  public Vector3 twistMax = Vector3.up * 90;
  private int twistDir = 1;
  private Vector3 twist = Vector3.zero;
  private Vector3 startEuler = Vector3.zero;
  private Vector3 startPos;

	// Use this for initialization
	void Start () {
    _waiter = gameObject.GetComponent<Waiter>();
    if(_waiter == null){
      _waiter = gameObject.AddComponent<Waiter>();
    }
    // Integer Random.Range(-1, 1) returns -1 or 0, and Mathf.Sign maps 0 to 1, so the starting
    // direction is -1 or 1.
    twistDir = (int)Mathf.Sign(Random.Range(-1, 1));
    _CurrentBehaviour = Wait;
	}

  void SetState(FlowerState setAs){
    switch(setAs){
      case FlowerState.twisting:
        twist = twistMin + (twistMax-twistMin) * Random.value;
        twistDir *= -1;
        // The twist is measured from the angles at the start of each twist, so successive twists
        // accumulate instead of resetting to the original pose.
        startEuler = transform.localEulerAngles;
        startPos = transform.localPosition;
        _waiter.StartWait(twistDuration);
        _CurrentBehaviour = Twist;
        break;

      case FlowerState.waiting:
        _waiter.StartWait(twistWait);
        _CurrentBehaviour = Wait;
        break;
    }

    activeState = setAs;
  }

  void SetStateAfterWait(FlowerState setAs){
    if(_waiter.isComplete){
      SetState(setAs);
    }
  }

  void Wait(){
    SetStateAfterWait(FlowerState.twisting);
  }

  void Twist(){
    transform.localRotation = Quaternion.Euler(startEuler + twist*twistDir*_waiter.completion);
    SetStateAfterWait(FlowerState.waiting);
  }
	
	// Update is called once per frame
	void Update () {
    _CurrentBehaviour();
	}
}
