/*
 * Keeps static registries of effects keyed by instance ID and advances them from one scene object,
 * which the first add creates if none exists. The creating AddEffect overloads put an Effect
 * component on the target, initialize its value and data, and apply the shared default flags. They
 * then pass it to the core AddEffect, which registers it with each delaying effect and files it as
 * delayed or active. Update runs active and imitating effects. Effects added between
 * BeginRecording and EndRecording are also collected in recordedEffects.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EffectManager : MBehaviour {
	/// <summary>
	/// Effects run by Update are keyed by GetInstanceID, so filing the same component twice keeps a
	/// single entry.
	/// </summary>
	static Dictionary<int, Effect> activeEffects = new Dictionary<int, Effect>();
	/// <summary>
	/// ImitationEffect instances are filed here instead, and they run after all plain active
	/// effects each frame.
	/// </summary>
	static Dictionary<int, Effect> imitatingEffects = new Dictionary<int, Effect>();
	/// <summary>
	/// Effects waiting on others are held here. Update never runs this set, so an effect runs only
	/// after AddEffectToActive moves it out.
	/// </summary>
	static Dictionary<int, Effect> delayedEffects = new Dictionary<int, Effect>();
	/// <summary>
	/// This list is null until the first BeginRecording, and each BeginRecording replaces it with a
	/// new list.
	/// </summary>
	public static List<Effect> recordedEffects;

  /// <summary>
  /// latestAddedEffect is set on every add, delayed or not. latestActiveEffect is set only when an
  /// effect enters a running set.
  /// </summary>
  public static Effect latestAddedEffect = null;
  public static Effect latestActiveEffect = null;

	/// <summary>
	/// These flags are copied into effects built by the creating AddEffect overloads, so changing
	/// them affects later adds only. AddImitator and AddCopy take their flags from the source
	/// effect instead.
	/// </summary>
	public static AddDefaults defaultBools = new AddDefaults();
  private static bool recordAdded = false;

	/// <summary>
	/// Ensures an EffectManager exists so that Update runs. The scene search is repeated on every
	/// add.
	/// </summary>
	static void FindSelf(){
		Object mb = FindObjectOfType(typeof(EffectManager));
		if(!mb){
      var go = new GameObject();
      go.name = "EffectManager";
      go.AddComponent<EffectManager>();
		}
	}

  static public void BeginRecording(){
    recordAdded = true;
    recordedEffects = new List<Effect>();
  }

	static public void EndRecording(){
		recordAdded = false;
	}

	static void SetBoolsToDefault(Effect e){
		e.removeOnComplete = defaultBools.removeOnComplete;
		e.destroyGameObj = defaultBools.destroyGameObj;
		e.setValueAbsolutely = defaultBools.setValueAbsolutely;
		e.targetIsRelative = defaultBools.targetIsRelative;
	}

  static public void ResetEffects(params Effect[] effects){
    ResetEffects(true, effects);
  }

  /// <summary>
  /// The work is split into two passes: every effect is cleared, reset and set back to adding
  /// before any is re-added with its default delays. This ensures no first-pass step runs on an
  /// effect that has already been re-added in the same call.
  /// </summary>
  static public void ResetEffects(bool reinitializeStartValue, params Effect[] effects){
    foreach(Effect e in effects){
      e.ClearDelays();
      e.ResetDataToDefaultValues();
      e.SetState(EffectState.adding, true);
    }

    foreach(Effect e in effects){
      e.initializeStartValue = reinitializeStartValue;
      AddEffect(e, e.GetDelayedByArray_default());
    }
  }

	static public Effect AddEffect(EffectData effectData, Transform onTransform, string componentName, string valueName, params Effect[] delayedBy){
		FindSelf();
    Effect newEffect = onTransform.gameObject.AddComponent<Effect>();
    newEffect.InitValue(onTransform, componentName, valueName);
		newEffect.InitData(effectData);
		SetBoolsToDefault(newEffect);
		return AddEffect(newEffect, delayedBy);
	}

	static public Effect AddEffect(Transform onTransform, object componentObj, string valueName, params Effect[] delayedBy){
		FindSelf();
    Effect newEffect = onTransform.gameObject.AddComponent<Effect>();
		newEffect.InitValue(onTransform, componentObj, valueName);
    newEffect.InitData(null);
		SetBoolsToDefault(newEffect);
		return AddEffect(newEffect, delayedBy);
	}

  static public Effect AddEffect(Transform onTransform, string componentName, string valueName, params Effect[] delayedBy){
		FindSelf();
    Effect newEffect = onTransform.gameObject.AddComponent<Effect>();
    newEffect.InitValue(onTransform, componentName, valueName);
    newEffect.InitData(null);
		SetBoolsToDefault(newEffect);
		return AddEffect(newEffect, delayedBy);
  }

  /// <summary>
  /// This is the core registration. The effect is disabled and handed to every delaying effect,
  /// then filed as delayed if any of them reported a delay. Otherwise it is filed as active in the
  /// adding state, which is always the case when delayedBy is empty.
  /// </summary>
  static public Effect AddEffect(Effect e, params Effect[] delayedBy){
		FindSelf();
		e.enabled = false;
		bool isDelayed = SetDelays(e, delayedBy);

		if(isDelayed){
      AddEffectToDelayed(e);
		} else {
      AddEffectToActive(e, true);
		}

    latestAddedEffect = e;
    if(recordAdded){
      recordedEffects.Add(e);
    }

    return e;
  }

	static public Effect AddImitator(Effect imitate, string valueName){
		return AddImitator(imitate, imitate.targetTransform, imitate.componentName, valueName);
	}

  /// <summary>
  /// The imitator drives its own value but takes the source's data, motion and completion objects
  /// exactly as assigned, along with its flags and delays. AddCopy, by contrast, clones them.
  /// </summary>
  static public Effect AddImitator(Effect imitate, Transform onTransform, string componentName, string valueName){
		FindSelf();
    ImitationEffect newEffect = onTransform.gameObject.AddComponent<ImitationEffect>();
    newEffect.InitValue(onTransform, componentName, valueName);
    // Shares the source's data as it is; InitData would overwrite its value with this one's.
    newEffect.data = imitate.data;
    newEffect.removeOnComplete = imitate.removeOnComplete;
    newEffect.destroyGameObj = imitate.destroyGameObj;
    newEffect.targetIsRelative = imitate.targetIsRelative;
    newEffect.setValueAbsolutely = imitate.setValueAbsolutely;
    newEffect.accelerate = imitate.accelerate;
    newEffect.motion = imitate.motion;
    newEffect.complete = imitate.complete;

		return AddEffect(newEffect, imitate.GetDelayedByArray());
  }

	static public Effect AddCopy(Effect copy, string valueName, bool clearDelays=false, params Effect[] additionalDelays){
		return AddCopy(copy, copy.targetTransform, copy.componentName, valueName, clearDelays, additionalDelays);
	}

  /// <summary>
  /// Clones the source data and builds the accelerate, motion and complete objects against that
  /// clone, so the copy runs as a separate plain Effect on the given value.
  /// </summary>
  static public Effect AddCopy(Effect copy, Transform onTransform, string componentName, string valueName, bool clearDelays=false, params Effect[] additionalDelays){
		FindSelf();
    Effect e = onTransform.gameObject.AddComponent<Effect>();

    e.InitValue(onTransform, componentName, valueName);
    e.InitData(copy.data.Clone());
    e.removeOnComplete = copy.removeOnComplete;
    e.destroyGameObj = copy.destroyGameObj;
    e.targetIsRelative = copy.targetIsRelative;
    e.setValueAbsolutely = copy.setValueAbsolutely;
    e.accelerate = copy.accelerate.Clone(e.data);
    e.motion = copy.motion.Clone(e.data);
    e.complete = copy.complete.Clone(e.data);

		Effect[] delays;
		// With clearDelays set, only additionalDelays apply. Otherwise the source's delays come
		// first; for example, 2 original delays plus 1 additional gives a 3-element array.
		if(clearDelays){
			delays = additionalDelays;
		} else {
			Effect[] originalDelays = copy.GetDelayedByArray();
			delays = new Effect[originalDelays.Length+additionalDelays.Length];
			originalDelays.CopyTo(delays, 0);
			additionalDelays.CopyTo(delays, originalDelays.Length);
		}

    return AddEffect(e, delays);
  }

  static bool SetDelays(Effect onEffect, Effect[] delayedBy){
		bool isDelayed = false;
		//set delays
    for(int i=0; i<delayedBy.Length; i++){
      bool delay = delayedBy[i].AddDelayedEffect(onEffect);
      // Every delayer is called even after one has returned true, and a single true is enough to
      // mark the effect delayed.
      isDelayed = (delay) ? delay : isDelayed;
    }
		return isDelayed;
	}

  /// <summary>
  /// A second call for an already delayed effect does nothing. Otherwise the effect first leaves
  /// its running set, so it is never run while it waits.
  /// </summary>
  static public void AddEffectToDelayed(Effect e){
    int key = e.GetInstanceID();
    if(!delayedEffects.ContainsKey(key)){
      RemoveActiveEffect(e);
      delayedEffects.Add(e.GetInstanceID(), e);
      e.SetState(EffectState.delayed);
    }
  }

  /// <summary>
  /// Takes the effect out of the delayed set and files it by runtime type, ignoring duplicates.
  /// With frameDelay the effect enters the adding state instead of active; the core AddEffect
  /// always passes true.
  /// </summary>
  static public void AddEffectToActive(Effect e, bool frameDelay=false){
    RemoveDelayedEffect(e);

    int key = e.GetInstanceID();

    if(e is ImitationEffect){
      if(!imitatingEffects.ContainsKey(key)){
        imitatingEffects.Add(key, e);
      }
    } else {
      if(!activeEffects.ContainsKey(key)){
        activeEffects.Add(key, e);
      }
    }

    if(frameDelay){
      e.SetState(EffectState.adding);
    } else {
      e.SetState(EffectState.active);
    }

    latestActiveEffect = e;
  }

  /// <summary>
  /// The runtime type picks the dictionary, matching where AddEffectToActive filed the effect.
  /// </summary>
  static public bool RemoveActiveEffect(Effect e){
    if(e is ImitationEffect){
      return RemoveEffect(e, imitatingEffects);
    } else {
      return RemoveEffect(e, activeEffects);
    }
  }

  static public bool RemoveDelayedEffect(Effect e){
    return RemoveEffect(e, delayedEffects);
  }

	static public void RemoveActiveEffects(params Effect[] effects){
		foreach(Effect e in effects){
			RemoveActiveEffect(e);
		}
	}

	/// <summary>
	/// Tries the running sets first and the delayed set only if that removed nothing, then reports
	/// whether any entry went. The component itself is left on its object.
	/// </summary>
	static public bool RemoveEffect(Effect e){
		bool removed = RemoveActiveEffect(e);

		if(!removed){
			removed = RemoveDelayedEffect(e);
		}

		return removed; 
	}

	static public void RemoveEffects(params Effect[] effects){
		foreach(Effect e in effects){
			RemoveEffect(e);
		}
	}

  static bool RemoveEffect(Effect e, Dictionary<int, Effect> fromDictionary){
    if(fromDictionary.ContainsKey(e.GetInstanceID())){
      fromDictionary.Remove(e.GetInstanceID());
			return true;
		}
		return false;
  }

	static public void PauseEffects(params Effect[] effects){
		if(effects != null){
			foreach(Effect e in effects){
				e.Pause();
			}
		}
	}

  void Update(){
    Effect e;
		// Values are indexed from the end and fetched again at each step because removing an entry
		// inside the loop changes the dictionary. Effects whose target transform is gone are
		// dropped instead of run.
		for(int i=activeEffects.Count-1; i>=0; i--){
			e = activeEffects.Values.ElementAt(i);
			if(e.targetTransform == null){
        RemoveEffect(e, activeEffects);
      } else {
        e.RunState();
      }
    }

    for(int i=imitatingEffects.Count-1; i>=0; i--){
			e = imitatingEffects.Values.ElementAt(i);
      if(e.targetTransform == null){
        RemoveEffect(e, imitatingEffects);
      } else {
        e.RunState();
      }
    }
  }
  void LateUpdate(){
  }
}

/// <summary>
/// These are the flag values copied into newly created effects through EffectManager.defaultBools.
/// </summary>
public class AddDefaults {
	public bool removeOnComplete = true;
	public bool destroyGameObj = false;
	public bool setValueAbsolutely = true;
	public bool targetIsRelative = true;
}
