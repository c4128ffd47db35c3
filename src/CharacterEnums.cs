using UnityEngine;

public enum ConditionCheck{
  and,
  or
}
public enum CompletionTypes{ 
  perpetual,
  timeLimit,
  valueTarget,
  valueThreshold
}
public enum MotionTypes{
  None,
  Continual,
  Lerp, 
  Approach,
  Approach_Timed,
  Sin,
  Sin_Timed
}

public enum BeastState{
  idle,sucking,chomping,eating
}

/// <summary>
/// The states an effect moves through, from added to finished.
/// </summary>
public enum EffectState{
  inactive, adding, delayed, active, complete
}
