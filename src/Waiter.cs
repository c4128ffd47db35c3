using UnityEngine;

public class Waiter : MonoBehaviour {
	
	public delegate void Delegate();	

	float _waitStart, _waitDuration;

	/// <summary>
	/// Starts a timing event with the specified duration
	/// </summary>
	/// <param name="duration">Duration.</param>
	public void StartWait(float duration) {
		_waitStart = Time.time;
		_waitDuration = duration;
	}

	/// <summary>
	/// Returns a value indicating if the timer has finished
	/// </summary>
	public bool isComplete {
		get {
			return (Time.time - _waitStart) >= _waitDuration;
		}
	}

	/// <summary>
	/// Returns the time elapsed by the duration of the timer / for this wait
	/// </summary>
	/// <value>The completion.</value>
	public float completion {
		get {
			return (Mathf.Clamp(Time.time - _waitStart, 0, _waitDuration) / _waitDuration);
		}
		set {
			//value will be 0 - 1, convert it to float start time
			_waitStart = Time.time - (Mathf.Clamp01(value) * _waitDuration);
		}
	}
		
	/// <summary>
	/// Returns the value of the timer by the completion rate of the timing event
	/// </summary>
	/// <param name="ofTime">Number of seconds needed</param>
	/// <returns>Returns the progress of seconds of the timer at the time the function is called</returns>
	public float completedOf(float ofTime) {
		// Uses the same start against another length: 2 s elapsed with ofTime 4 gives 0.5.
		return (Mathf.Clamp(Time.time - _waitStart, 0, ofTime) / ofTime);
	}

	/// <summary>
	/// Used to supply a delegate, which will be fired ONLY when the timer is complete
	/// </summary>
	public void CallDelegateOnComplete(Delegate d) {
		// Checks only once per call, so it must be polled. It fires on every call after
		// completion, since nothing resets the wait.
		if(isComplete) 
			d();
	}
}
