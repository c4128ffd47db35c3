/*
 * Holds the test that decides when an Effect is done, as a delegate bound to one CompletionCheck
 * method over the effect's value data. The DefineAs methods pick the test and record its kind, and
 * CheckCompletion calls it with the stored EffectData. Clone builds a fresh Completion on the
 * given or current data and rebinds the same test onto the new CompletionCheck, so the copy reads
 * the new data's value.
 */
using UnityEngine;

public class Completion {
	
	public Effect[] resetEffects;
	public bool reinitializeStartValues = true;
	
	public CompletionTypes completionType = CompletionTypes.valueTarget;
	public TargetCondition targetCondition = TargetCondition.equal;
	public ThresholdCondition thresholdCondition;
	/// <summary>
	/// Returns the ValueData held by functions, which is the same object as data.value passed in
	/// Init.
	/// </summary>
	public ValueData<float> valueData { get { return functions._vData; } }
	public CompletionCheck functions;
	public CompletionCheck.Delegate completion;
	public EffectData data;
	
	public Completion(EffectData effectData){
		Init(effectData);
		// Init must run first so that functions exists; the default test is equality with the
		// target.
		completion = new CompletionCheck.Delegate(functions.ValueAtTarget);
	}
	
	virtual internal void Init(EffectData effectData){
		data = effectData;
		functions = new CompletionCheck(data.value);
	}
	
	public virtual Completion Clone(EffectData setData = null){
		Completion clone = CreateDupe(setData == null ? data : setData);
		clone.MatchCompletion(completion, functions);
		return clone;
	}
	
	/// <summary>
	/// Subclasses override this to return their own type, so Clone keeps the subclass.
	/// </summary>
	virtual internal Completion CreateDupe(EffectData setData) {
		return new Completion(setData); 
	}
	
	/// <summary>
	/// Compares match against fresh delegates on mFunctions, which are equal when their target and
	/// method are the same, to find which method match points at. It then binds that method on this
	/// instance's functions; a delegate on any other object leaves completion unchanged.
	/// </summary>
	public void MatchCompletion(CompletionCheck.Delegate match, CompletionCheck mFunctions){
		if(match == new CompletionCheck.Delegate(mFunctions.Perpetual)){
			completion = new CompletionCheck.Delegate(functions.Perpetual);
		}
		else if(match == new CompletionCheck.Delegate(mFunctions.TimeLimit)){
			completion = new CompletionCheck.Delegate(functions.TimeLimit);
		}
		else if(match == new CompletionCheck.Delegate(mFunctions.ValueAtTarget)){
			completion = new CompletionCheck.Delegate(functions.ValueAtTarget);
		}
		else if(match == new CompletionCheck.Delegate(mFunctions.ValueGreaterThanTarget)){
			completion = new CompletionCheck.Delegate(functions.ValueGreaterThanTarget);
		}
		else if(match == new CompletionCheck.Delegate(mFunctions.ValueLessThanTarget)){
			completion = new CompletionCheck.Delegate(functions.ValueLessThanTarget);
		}
		else if(match == new CompletionCheck.Delegate(mFunctions.ValueInThresholdOfTarget)){
			completion = new CompletionCheck.Delegate(functions.ValueInThresholdOfTarget);
		}
		else if(match == new CompletionCheck.Delegate(mFunctions.ValueOutOfThresholdOfTarget)){
			completion = new CompletionCheck.Delegate(functions.ValueOutOfThresholdOfTarget);
		}
	}

	public virtual bool CheckCompletion(Effect e){
		return completion(e, data);
	}
	
	public virtual void DefineAsPerpetual(){
		completion = new CompletionCheck.Delegate(functions.Perpetual);
		completionType = CompletionTypes.perpetual;
	}
	
	public void DefineAsTimeLimit(float timeLimit){
		data.timeLimit = timeLimit;
		completion = new CompletionCheck.Delegate(functions.TimeLimit);
		completionType = CompletionTypes.timeLimit;
	}
	public void DefineAsTimeLimit(){
		DefineAsTimeLimit(data.timeLimit);
	}
	
	
	
	public void DefineAsValueTarget(TargetCondition condition){
		completionType = CompletionTypes.valueTarget;
		targetCondition = condition;
		// A condition with no case here leaves completion as it was, though completionType and
		// targetCondition still change.
		switch(condition){
			case TargetCondition.equal:
				completion = new CompletionCheck.Delegate(functions.ValueAtTarget);
			break;
			case TargetCondition.lessThanOrEqual:
				completion = new CompletionCheck.Delegate(functions.ValueLessThanTarget);
			break;
			case TargetCondition.greaterThanOrEqual:
				completion = new CompletionCheck.Delegate(functions.ValueGreaterThanTarget);
			break;
		}
	}
	
	public void DefineAsValueTarget(float target, TargetCondition condition){
		// Sets the target before choosing the test; the test reads it again on each check.
		valueData.target = target;
		DefineAsValueTarget(condition);
	}
	
	
	public void DefineAsValueThreshold(ThresholdCondition condition){
		completionType = CompletionTypes.valueThreshold;
		thresholdCondition = condition;

		switch(condition){
			case ThresholdCondition.withinThreshold:
				completion = new CompletionCheck.Delegate(functions.ValueInThresholdOfTarget);
			break;
			case ThresholdCondition.outOfThreshold:
				completion = new CompletionCheck.Delegate(functions.ValueOutOfThresholdOfTarget);
			break;
		}
	}
	
	public void DefineAsValueThreshold(float threshold, float target, ThresholdCondition condition){
		valueData.threshold = threshold;
		valueData.target = target;
		DefineAsValueThreshold(condition);
	}
	/// <summary>
	/// Keeps the current target.
	/// </summary>
	public void DefineAsValueThreshold(float threshold, ThresholdCondition condition){
		DefineAsValueThreshold(threshold, valueData.target, condition);
	}
	
}
