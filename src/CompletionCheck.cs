/*
 * Supplies the completion tests that Completion binds as delegates. Each test compares the held
 * ValueData's current value to a target, which EffectData shifts by the start value when the
 * effect's target is relative.
 */
using UnityEngine;

public class CompletionCheck {
	
	public delegate bool Delegate(Effect e, EffectData d);
	public ValueData<float> _vData;
	
	public CompletionCheck (ValueData<float> valueData){
		_vData = valueData;
	}
	
	/// <summary>
	/// Never reports done, so the effect runs until something else stops it.
	/// </summary>
	public virtual bool Perpetual(Effect e, EffectData d){
		return false;
	}
	
	public virtual bool TimeLimit(Effect e, EffectData d){
		return d.runTime >= d.timeLimit;
	}
	
	public bool ValueAtTarget(Effect e, EffectData d) {
		float target = d.GetRelativeTarget(_vData, e.targetIsRelative);
		return _vData.value == target;
	}

	public bool ValueGreaterThanTarget(Effect e, EffectData d){
		float target = d.GetRelativeTarget(_vData, e.targetIsRelative);
		if(_vData.value >= target){ return true; }
		return false;
	}

	public bool ValueLessThanTarget(Effect e, EffectData d){
		float target = d.GetRelativeTarget(_vData, e.targetIsRelative);
		if(_vData.value <= target){ return true; }
		return false;
	}

	/// <summary>
	/// With target 5 and threshold 1, values 4 through 6 pass; the out-of-threshold test also
	/// passes at exactly 4 or 6.
	/// </summary>
	public bool ValueInThresholdOfTarget(Effect e, EffectData d){
		float target = d.GetRelativeTarget(_vData, e.targetIsRelative);
		if((Mathf.Abs(_vData.value - target)) <= _vData.threshold){ return true; }
		return false;
	}

	public bool ValueOutOfThresholdOfTarget(Effect e, EffectData d){
		float target = d.GetRelativeTarget(_vData, e.targetIsRelative);
		if((Mathf.Abs(_vData.value - target)) >= _vData.threshold){ return true; }
		return false;
	}
	
}
