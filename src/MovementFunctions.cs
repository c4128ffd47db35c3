/*
 * Holds the per-frame update rules for a motion. Each rule rewrites the shared value data from its
 * rate, target, magnitude and timing. ApplyValue writes the result to the effect, either as an
 * absolute value or by adding the data's delta to the effect's current value.
 */
using UnityEngine;

public class MovementFunctions {
	public delegate void Delegate(Effect e, EffectData d);
	public ValueData<float> _vData, _rData;

	public MovementFunctions(ValueData<float> valueData, ValueData<float> rateData) {
		_vData = valueData;
		_rData = rateData;
	}

	public void None(Effect e, EffectData d) {
	}		

	public void ContinualMotion(Effect e, EffectData d) {
		// A rate of 3 at 60 frames per second adds 0.05 per frame.
		_vData.value += _rData.value * Time.deltaTime;
	}

	public void LerpMotion(Effect e, EffectData d) {
		float relativeTarget = d.GetRelativeTarget(_vData, e.targetIsRelative);
		_vData.value = Mathf.Lerp(_vData.value, relativeTarget, _rData.value * Time.deltaTime);
	}

	public void ApproachMotion(Effect e, EffectData d) {
		float relativeTarget = d.GetRelativeTarget(_vData, e.targetIsRelative);
		_vData.value = Mathf.MoveTowards(_vData.value, relativeTarget, _rData.value * Time.deltaTime);
	}

	public void ApproachMotion_Timed(Effect e, EffectData d) {
		float relativeTarget = d.GetRelativeTarget(_vData, !e.targetIsRelative, -1);
		_vData.value = _vData.startValue + d.timeCompletion * relativeTarget;
	}

	/// <summary>
	/// The sine of rate × runTime × π repeats every 2/rate seconds, so Die's rate-20 head glitch
	/// cycles ten times a second.
	/// </summary>
	public void SinMotion(Effect e, EffectData d) {
		// must only be used for absolute values
		_vData.value = _vData.startValue + Mathf.Sin(_rData.value * d.runTime * Mathf.PI) * _vData.magnitude;
	}

	public void SinMotion_Timed(Effect e, EffectData d) {
		_vData.value = _vData.startValue + Mathf.Sin(_vData.target * d.timeCompletion * Mathf.PI) * _vData.magnitude;
	}

	internal virtual void ApplyValue(Effect e, EffectData d) {
		if( e.setValueAbsolutely ) {
			e.SetValue<float>(_vData.value);
		} else {
			float currentValue = e.GetValue<float>();
			e.SetValue<float>(currentValue + d.delta(_vData));
		}

	}


}
