/*
 * Enumerations for effect completion rules, motion shapes, target and threshold comparisons, a
 * creature's states and an effect's life stages.
 */
using UnityEngine;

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

public enum TargetCondition{
  equal,
  lessThanOrEqual,
  greaterThanOrEqual
}

public enum ThresholdCondition{
  withinThreshold,
  outOfThreshold
}

public enum BeastState{
  idle,sucking,chomping,eating
}

public enum EffectState{
  inactive, adding, delayed, active, complete
}
