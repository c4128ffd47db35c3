/*
 * Holds an effect's timing and float data: the driven value, its rate and its acceleration rate as
 * ValueData. Each ValueData tracks current, previous, start, target and threshold values, along
 * with a saved default copy. Run time counts from startTime, which construction, Reset and
 * activation set to the current time.
 */
using UnityEngine;

public class EffectData {

	public ValueData<float> value = new ValueData<float>(0);
	
	public ValueData<float> rate = new ValueData<float>(1);
	public ValueData<float> accelRate = new ValueData<float>(0);
	public float startTime;
	public float timeLimit = 2;
	
	public EffectData(){
		startTime = Time.time;
	}
	
	/// <summary>
	/// Values that are not floats are ignored, and the data stays as it was.
	/// </summary>
	void InitValueData(object valueObj, ValueData<float> floatData, bool initializeStart = true){
		if(valueObj is float) {
			floatData.InitValue((float)valueObj, initializeStart);
		}
	}
	
	public void InitValue(object valueObj, bool initializeStart = true) { InitValueData(valueObj, value, initializeStart); }
	public void InitRate(object valueObj, bool initializeStart = true) { InitValueData(valueObj, rate, initializeStart); }
	
	public void SaveDefaults(object valueObj){
		// Saves all three ValueData, not only value, so Reset restores rate and acceleration too.
		if(valueObj is float){
			value.SaveAsDefault();
			rate.SaveAsDefault();
			accelRate.SaveAsDefault();
		}
	}

	public void Reset(object valueObj){
		startTime = Time.time;
		if(valueObj is float){
			value.Reset();
			rate.Reset();
			accelRate.Reset();
		}
	}
	
	public float delta(ValueData<float> vd){
		return vd.value - vd.lastValue;
	}
	
	/// <summary>
	/// Relative targets are offset from startValue: start 3, target 2 gives 5, or -1 with
	/// plusOrMinus -1 (target less start).
	/// </summary>
	public float GetRelativeTarget(ValueData<float> valueData, bool isRelative, int plusOrMinus = 1){
		if(isRelative){ return valueData.target + (valueData.startValue * plusOrMinus); }
		else{ return valueData.target; }
	}
	
	public float runTime { get { return Time.time - startTime; } }
	/// <summary>
	/// A zero limit counts as done; with a limit of 2 and 0.5 s of run time this gives 0.25.
	/// </summary>
	public float timeCompletion { get { return Mathf.Clamp01(timeLimit == 0 ? 1 : (runTime/timeLimit)); } }
	
	public EffectData Clone(){
		return new EffectData{
			value = value.Clone(),
			rate = rate.Clone(),
			accelRate = accelRate.Clone(),
			startTime = this.startTime,
			timeLimit = this.timeLimit
		};
	}
}

public class ValueData<T> {
	private T _value = default(T);
	public T value {
		// Every write moves the old value to lastValue, so delta gives the change since the
		// previous write: 3 then 5 gives 2.
		set { 
			lastValue = _value;
			_value = value;
		}
		get { return _value; }
	}
	public ValueData<T> defaultValues;
	public T lastValue = default(T);
	public T startValue = default(T);
	public T target = default(T);
	public T magnitude = default(T);
	public T threshold = default(T);
	public float floatValue;
	
	/// <summary>
	/// Goes through the setter, so lastValue starts at default(T).
	/// </summary>
	public ValueData(T defaultValue){ value = defaultValue; }
	
	public void InitValue(T v, bool setStartValue = true){
		value = v;
		if(setStartValue){ startValue = v; }
	}
	public void SaveAsDefault(){
		defaultValues = Clone();
	}
	public void Reset(){
		// Does nothing until SaveAsDefault has run.
		if(defaultValues != null){
			value = defaultValues.value;
			startValue = defaultValues.startValue;
			lastValue = defaultValues.lastValue;
			target = defaultValues.target;
			magnitude = defaultValues.magnitude;
			threshold = defaultValues.threshold;
			floatValue = defaultValues.floatValue;
		}
	}
	public ValueData<T> Clone(){
		// Builds from _value and then sets lastValue, so the copy keeps the source's lastValue;
		// defaultValues is not copied.
		return new ValueData<T> (this._value) {
			lastValue = lastValue,
			startValue = startValue,
			target = target,
			magnitude = magnitude,
			threshold = threshold,
			floatValue = floatValue
		};
	}
}
