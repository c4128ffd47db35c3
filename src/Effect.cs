/*
 * Drives one float member of a component toward a completion condition, reaching the member by a
 * dotted path of properties and fields through reflection. InitValue resolves the member, and
 * InitData builds the EffectData and the motion, acceleration and completion objects over it. Each
 * Update steps a state machine: an adding effect takes fresh start values and becomes active, and
 * an active effect applies motion and then tests completion. On completion it notifies the effects
 * that wait on it, and each of those goes to EffectManager.AddEffectToActive once nothing it waits
 * on is left.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

[System.Serializable]
public class Effect : MBehaviour {

	public Transform targetTransform;
	public object component;
	public string componentName, valueName;
	PropertyInfo propInfo, lpi;
	FieldInfo fieldInfo, lfi;
	object valueObj;
	public Motion motion;
	public Motion accelerate;
	public Completion complete;
	public EffectData data;
	
	public bool addedViaEditor = false;
	public bool targetIsRelative = true;
	public bool setValueAbsolutely = true;
	public bool removeOnComplete = true;
	public bool destroyGameObj = false;
	public bool initializeStartValue = true;
	
	public EffectState state;
	public bool isComplete { get {return state == EffectState.complete; } }
	
	/// <summary>
	/// Effects that wait on this one, keyed by instance ID so each is added once.
	/// </summary>
	private Dictionary<int, Effect> delayEffects = new Dictionary<int, Effect>();
	/// <summary>
	/// Effects this one still waits on; each completion removes one.
	/// </summary>
	private Dictionary<int, Effect> delayedBy = new Dictionary<int, Effect>();
	/// <summary>
	/// Keeps every effect ever added as a delay; completions and ClearDelays leave it alone.
	/// </summary>
	private Dictionary<int, Effect> delayedBy_default = new Dictionary<int, Effect>();
	public Effect[] GetDelayedByArray(){ return delayedBy.Values.ToArray<Effect>(); }
	public Effect[] GetDelayedByArray_default(){ return delayedBy_default.Values.ToArray<Effect>(); }
	
	#region foldout region
	public bool mFold = true;
	public bool aFold = true;
	public bool cFold = true;
	#endregion foldout region
	
	void Awake(){
		// Effects set up in the editor look up their value, build their data and register
		// themselves; code-made ones are expected to be added by the caller.
		if(addedViaEditor){
			InitValue(targetTransform, componentName, valueName);
			InitData();
			EffectManager.AddEffect(this, new Effect[0]);
		}
	}
	
	/// <summary>
	/// Returns false when the path resolves to null. Only a float value gets motion, acceleration
	/// and completion objects, so other types leave those as they were.
	/// </summary>
	public bool InitData(EffectData effectData = null){
		bool wasPassed = (effectData != null);
		object obj = GetValueObj();
		if(obj != null){
			if(!wasPassed) { data = new EffectData(); }
			else{ data = effectData; }
			
			if(obj is float){
				data.InitValue(obj, initializeStartValue);
				motion = new Motion(data);
				accelerate = new Motion(data);
				complete = new Completion(data);
			}

			return true;
		}
		return false;
	}
	
	public Effect Clone(){
		Effect clone = gameObject.AddComponent<Effect>();
		clone.InitValue(targetTransform, componentName, valueName);
		// The clone gets a copy of the EffectData, so its setup leaves this effect's data alone.
		clone.InitData(data.Clone());
		return clone;
	}

	public void SaveDataAsDefaultValues(){
		data.SaveDefaults(GetValueObj());
	}

	public void ResetDataToDefaultValues(){
		data.Reset(GetValueObj());
	}

	/// <summary>
	/// Restores the saved defaults, then has motion write the value back to the target.
	/// </summary>
	public void ResetEffect(){
		ResetDataToDefaultValues();
		motion.ApplyValue(this);
	}
	
	#region Class Value Init Funcs
	public void InitValue(Transform onTransform, string nameOfComponent, string nameOfValue){
		componentName = nameOfComponent;
		valueName = nameOfValue;
		targetTransform = onTransform;
		// The name must match a component on onTransform, since the lookup below reads its type.
		component = targetTransform.GetComponent(componentName);
		GetPropAndFieldInfo();
		fieldInfo = lfi;
		propInfo = lpi;
	}
	
	public void InitValue(Transform onTransform, object componentObj, string nameOfValue){
		valueName = nameOfValue;
		targetTransform = onTransform;
		component = componentObj;
		componentName = componentObj.GetType().Name;
		GetPropAndFieldInfo();
		fieldInfo = lfi;
		propInfo = lpi;
	}
	
	/// <summary>
	/// Walks the path one segment at a time and leaves valueObj as the object that holds the last
	/// member. For a Transform with path position.x, valueObj ends as the position Vector3, and the
	/// member found is its field x.
	/// </summary>
	void GetPropAndFieldInfo(){
		
		object current = component;
		System.Type t = component.GetType();
		
		PropertyInfo _propInfo = null;
		lpi = null;
		FieldInfo _fieldInfo = null;
		lfi = null;
		string[] nestedValues = valueName.Split((System.Char.Parse(".")));
		string nestedValue;
		bool wasLFI = false;
		
		for(int i = 0; i < nestedValues.Length; i++){
			
			nestedValue = nestedValues[i];
			
			valueObj = current;
			t = current.GetType();
			_propInfo= t.GetProperty(nestedValue);
			_fieldInfo = t.GetField(nestedValue);
			
			// A property wins over a field of the same name; an unknown segment keeps current unchanged
			// and the walk continues on it.
			if(_propInfo != null){
				current = _propInfo.GetValue(current, null);
				wasLFI = false;
			}
			else if(_fieldInfo != null){
				current = _fieldInfo.GetValue(current);
				wasLFI = true;
			}
		}
		
		// Only the last segment decides which member is kept: its field when it resolved as one,
		// otherwise its property. If the last segment matches neither, neither is set.
		if(wasLFI && _fieldInfo != null){
			lfi = _fieldInfo;
		} else if(_propInfo != null){
			lpi = _propInfo;
		}
		
	}
	#endregion Class Value Init Funcs
	
	#region get value funcs
	public object GetValueObj() {
		return EffectFuncs.GetValueObj(component, valueName);
	}
	
	public T GetValue<T>(){
		return GetValue<T>(component, valueName);
	}
	public T GetValue<T>(object o, string _valueName){
		object v = EffectFuncs.GetValueObj(o, _valueName);
		return GetValue<T>(v);
	}
	/// <summary>
	/// Needs an exact type match; a boxed value of any other type logs an error and gives
	/// default(T).
	/// </summary>
	public T GetValue<T>(object o){
		T v = default(T);
		if(o.GetType().Equals(typeof(T))){
			v = (T)o;
		}
		else{ Debug.LogError("Value did not match type "+typeof(T).Name); }
		return v;
	}
	#endregion get value funcs
	
	#region set value funcs
	public virtual void SetValue<T>(T value){
		// A struct holder (such as a Vector3) is a copy, so the path is written afresh instead.
		if(valueObj is System.ValueType){ SetPath(component, valueName, value); }
		else if (fieldInfo != null){
			fieldInfo.SetValue(valueObj, value);
		} else if (propInfo != null){
			propInfo.SetValue(valueObj, value, null);
		}
	}

	/// <summary>
	/// Sets the member at a dotted path on o; a struct holding it is read fresh and written back
	/// into its own holder in turn.
	/// </summary>
	static void SetPath(object o, string path, object value){
		int cut = path.LastIndexOf('.');
		object holder = cut < 0 ? o : EffectFuncs.GetValueObj(o, path.Substring(0, cut));
		PropertyInfo pi = holder.GetType().GetProperty(path.Substring(cut + 1));
		if(pi != null){ pi.SetValue(holder, value, null); }
		else{ holder.GetType().GetField(path.Substring(cut + 1)).SetValue(holder, value); }
		// For position.x on a Transform, the Vector3 copy gets x, and then this call writes that
		// Vector3 back to position.
		if(cut >= 0 && holder is System.ValueType){ SetPath(o, path.Substring(0, cut), holder); }
	}
	#endregion set value funcs
	
	float pausedAt;

	/// <summary>
	/// Only the first pause records the time, so pausing twice keeps the earlier moment.
	/// </summary>
	public void Pause(){
		if(state != EffectState.inactive){ pausedAt = Time.time; }
		state = EffectState.inactive;
	}
	
	public void Resume(){
		// The paused time is not run time, so timed motion and completion go on from where they were.
		if(state == EffectState.inactive){ data.startTime += Time.time - pausedAt; }
		state = EffectState.active;
	}

	/// <summary>
	/// Activating resets startTime, re-reads the current value as the start value and saves
	/// defaults for later resets; completing notifies waiting effects. forceSet reruns these steps
	/// even when the state is unchanged.
	/// </summary>
	public void SetState(EffectState setAs, bool forceSet = false){
		if(setAs != state || forceSet){
			switch(setAs){
			case EffectState.active:
				// An imitator shares its source's data, which the source sets up itself.
				if(this is ImitationEffect){ break; }
				data.startTime = Time.time;
				data.InitValue(GetValueObj(), initializeStartValue);
				SaveDataAsDefaultValues();
				break;
			case EffectState.complete:
				NotifyDelays();
				break;
			default:
				break;
			}
			state = setAs;
		}	
	}
	
	/// <summary>
	/// An adding effect only switches to active here, so its first motion step comes on the
	/// following Update.
	/// </summary>
	public void RunState(){
		switch(state){
		case EffectState.adding:
			SetState(EffectState.active);
			break;
		case EffectState.active:
			Active();
			break;
		default:
			break;
		}
	}
	
	virtual internal void Active(){
		motion.ApplyMotion(this);
		CheckCompletion();
	}
	
	/// <summary>
	/// The effect leaves the active set before resets run and before it or its target GameObject is
	/// destroyed; destroyGameObj takes precedence over removeOnComplete.
	/// </summary>
	internal void CheckCompletion(){
		if(complete.CheckCompletion(this)){
			SetState(EffectState.complete);
			EffectManager.RemoveActiveEffect(this);
			if(complete.resetEffects != null){ EffectManager.ResetEffects(complete.reinitializeStartValues, complete.resetEffects); }
			if(destroyGameObj && targetTransform != null){ Destroy(targetTransform.gameObject); }
			else if(removeOnComplete){ Destroy(this); }
		}
	}
	
	
	public void AddDelayedBy(Effect e){
		int id = e.GetInstanceID();
		if(!delayedBy.ContainsKey(id)){
			delayedBy.Add(id, e);
			if(!delayedBy_default.ContainsKey(id)){ delayedBy_default.Add(id, e); }
		}
	}
	
	/// <summary>
	/// Refused once this effect is complete or when e is already registered; otherwise both sides
	/// are linked.
	/// </summary>
	public bool AddDelayedEffect(Effect e){
		if(!isComplete){
			int id = e.GetInstanceID();
			if(!delayEffects.ContainsKey(id)){
				delayEffects.Add(id, e);
				e.AddDelayedBy(this);
				return true;
			}
		}
		return false;
	}
	
	public void ClearDelays(){
		delayEffects.Clear();
		delayedBy.Clear();
	}
	
	void NotifyDelays(){
		for(int i = delayEffects.Count - 1; i >= 0; i--){
			delayEffects.Values.ElementAt<Effect>(i).DelayCompleted(this);
		}
	}
	
	/// <summary>
	/// Ignores effects it was not waiting on; the last outstanding one sends this effect to
	/// EffectManager as active.
	/// </summary>
	public void DelayCompleted(Effect completedEffect){
		if(delayedBy.ContainsKey(completedEffect.GetInstanceID())){
			delayedBy.Remove(completedEffect.GetInstanceID());
			if(delayedBy.Count == 0){
				EffectManager.AddEffectToActive(this, false);
			}
		}
	}
	
	void Update(){
		RunState();
	}
}
