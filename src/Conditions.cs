/*
 * Evaluates any number of bools as either an AND or an OR.
 */
using UnityEngine;

public enum ConditionCheck {
	and,
	or
}

public static class Conditions {
	public static bool CheckConditions(ConditionCheck conditionCheck, params bool[] conditions) {
		// Empty input yields false in both modes; AND returns at the first false.
		bool isTrue = false;
		foreach(bool b in conditions) {
			if(!b && conditionCheck == ConditionCheck.and) return false;
			if(b) isTrue = true;
		}
		return isTrue;
	}
}
