/*
 * Pairs an EffectData with a MovementFunctions built over that data's value and rate, and holds a
 * movement delegate that decides how the value changes each frame. The DefineAs methods pick the
 * delegate, record motionType and set the rate, target, magnitude or time limit. ApplyMotion runs
 * the delegate and then pushes the value to the effect. Clone builds a new Motion through
 * CreateDupe and rebinds the same movement method onto the copy's own functions.
 */
using UnityEngine;

public class Motion {
	public MovementFunctions functions;
	public MovementFunctions.Delegate movement;
	public EffectData data;
	/// <summary>
	/// Records which DefineAs method was used last; the delegate is what actually drives the
	/// movement.
	/// </summary>
	public MotionTypes motionType = MotionTypes.Continual;

	public Motion(EffectData effectData) {
		Init(effectData);
		// A new motion moves continually until a DefineAs method says otherwise.
		movement = functions.ContinualMotion;
	}

	internal virtual void Init(EffectData effectData) {
		data = effectData;
		functions = new MovementFunctions(data.value, data.rate);
	}

	public virtual void ApplyMotion(Effect e) {
		movement(e, data);
		ApplyValue(e);
	}

	public virtual void ApplyValue(Effect e) {
		functions.ApplyValue(e, data);
	}

	public virtual Motion Clone(EffectData setData = null) {
		// With no setData, the copy is given the same EffectData object, so both motions share
		// their value and rate data.
		Motion dupeMotion = CreateDupe(setData == null ? data : setData);
		dupeMotion.MatchMovement(movement, functions);
		return dupeMotion;
	}

	// factory method
	internal virtual Motion CreateDupe(EffectData setData) {
		return new Motion(setData);
	}

	// rateData & _vData accessors
	public virtual ValueData<float> rateData {get{return functions._rData;}}
	public virtual ValueData<float> valueData {get{return functions._vData;}}

	/// <summary>
	/// Delegates compare equal when their target and method match. Each test therefore builds a
	/// delegate on mFunctions to find which method match uses, then binds that method to this
	/// motion's own functions. An unrecognised method leaves movement unchanged.
	/// </summary>
	public void MatchMovement(MovementFunctions.Delegate match, MovementFunctions mFunctions) {
		if( match == new MovementFunctions.Delegate(mFunctions.None) ) {
			movement = functions.None;
		} else if(  match == new MovementFunctions.Delegate(mFunctions.ContinualMotion)  ) {
			movement = functions.ContinualMotion;
		} else if(  match == new MovementFunctions.Delegate(mFunctions.ApproachMotion)  ) {
			movement = functions.ApproachMotion;
		} else if(  match == new MovementFunctions.Delegate(mFunctions.ApproachMotion_Timed)  ) {
			movement = functions.ApproachMotion_Timed;
		} else if(  match == new MovementFunctions.Delegate(mFunctions.LerpMotion)  ) {
			movement = functions.LerpMotion;
		} else if(  match == new MovementFunctions.Delegate(mFunctions.SinMotion)  ) {
			movement = functions.SinMotion;
		} else if(  match == new MovementFunctions.Delegate(mFunctions.SinMotion_Timed)  ) {
			movement = functions.SinMotion_Timed;
		}
	}

	public void DefineAsNoMotion() {
		movement = functions.None;
		motionType = MotionTypes.None;
	}

	public void DefineAsContinualMotion() {
		// The parameterless overloads reuse the rate, target, magnitude or time limit that is
		// already stored.
		DefineAsContinualMotion(rateData.value);
	}

	public void DefineAsContinualMotion(float rate) {
		movement = functions.ContinualMotion;
		motionType = MotionTypes.Continual;
		rateData.InitValue(rate);
	}

	public void DefineAsLerpMotion() {
		DefineAsLerpMotion(rateData.value, valueData.target);
	}

	public void DefineAsLerpMotion(float rate, float target) {
		movement = functions.LerpMotion;
		motionType = MotionTypes.Lerp;
		rateData.InitValue(rate);
		valueData.target = target;
	}

	public void DefineAsApproachMotion() {
		DefineAsApproachMotion(rateData.value, valueData.target);
	}

	public void DefineAsApproachMotion(float rate, float target) {
		movement = functions.ApproachMotion;
		motionType = MotionTypes.Approach;
		rateData.InitValue(rate);
		valueData.target = target;
	}

	public void DefineAsApproachMotion(float target) {
		DefineAsApproachMotion(rateData.value, target);
	}

	public void DefineAsApproachMotion_Timed() {
		DefineAsApproachMotion_Timed(valueData.target, data.timeLimit);
	}

	public void DefineAsApproachMotion_Timed(float target, float timeLimit) {
		DefineAsApproachMotion(rateData.value, target); // just need to make sure startValue is set. the timed version calculates speed mathematically, isn't rate dependent.
		movement = functions.ApproachMotion_Timed; // overrides ApproachMotion type motion
		motionType = MotionTypes.Approach_Timed;
		movement = functions.ApproachMotion_Timed;
		data.timeLimit = timeLimit;
	}

	public void DefineAsApproachMotion_Timed(float target) {
		DefineAsApproachMotion_Timed(target, data.timeLimit);
	}

	public void DefineAsSinMotion() {
		DefineAsSinMotion(rateData.value, valueData.magnitude);
	}

	public void DefineAsSinMotion(float rate, float magnitude) {
		movement = functions.SinMotion;
		motionType = MotionTypes.Sin;
		rateData.InitValue(rate);
		valueData.magnitude = magnitude;
	}

	public void DefineAsSinMotion(float magnitude) {
		DefineAsSinMotion(rateData.value, magnitude);
	}

	public void DefineAsSinMotion_Timed() {
		DefineAsSinMotion_Timed(valueData.magnitude, data.timeLimit, valueData.target);
	}

	/// <summary>
	/// Reuses the value data's target as the wave count. Die's call with (2, 1, 1) gives a 1 second
	/// motion that peaks at startValue + 2 when timeCompletion is 0.5.
	/// </summary>
	public void DefineAsSinMotion_Timed(float magnitude, float timeLimit, float waves) {
		DefineAsSinMotion(rateData.value, magnitude);
		movement = functions.SinMotion_Timed;
		motionType = MotionTypes.Sin_Timed;
		data.timeLimit = timeLimit;
		valueData.target = waves;
	}

	public void DefineAsSinMotion_Timed(float magnitude, float waves) {
		DefineAsSinMotion_Timed(magnitude, data.timeLimit, waves);
	}

}
