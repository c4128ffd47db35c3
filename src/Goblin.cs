/*
 * Awake builds a one-shot animation as a chain of timed effects on the head's and jaw's local y
 * and on this object. The first two run at once, and each later effect waits on the one named in
 * delayedBy. The head and jaw first move, then shake while the wait field ramps, then return to y
 * 0. Finally the scale follows a sin motion, and the effect is flagged to destroy the object.
 */
using UnityEngine;

public class Goblin : MBehaviour {
  Transform jaw;
  Transform head;
  [HideInInspector]
  public float wait = 0f; 

	void Awake () {
		head = transform.GetChild(0);
		jaw = transform.GetChild(1);

		float headWait = 0.05f;
		Effect headDown = EffectManager.AddEffect(head, "MBehaviour", "localY");
		headDown.motion.DefineAsApproachMotion_Timed(1f, headWait);
		headDown.complete.DefineAsTimeLimit();

		Effect jawUp = EffectManager.AddEffect(jaw, "MBehaviour", "localY");
		jawUp.motion.DefineAsApproachMotion_Timed(-3f, headWait);
		jawUp.complete.DefineAsTimeLimit();

		float eatTime = 0.5f;
		// The wait field is animated only so this 0.5-second effect can serve as the timer that
		// the return moves are delayed by.
		Effect eatStart = EffectManager.AddEffect(transform, "Goblin", "wait", delayedBy:jawUp);
		eatStart.motion.DefineAsApproachMotion_Timed(1, eatTime);
		eatStart.complete.DefineAsTimeLimit();

		Effect jawEat = EffectManager.AddEffect(jaw, "MBehaviour", "localY", delayedBy:jawUp);
		// This shake and the head's shake below are delayed by jawUp, so they run alongside
		// eatStart over the same eatTime.
		jawEat.motion.DefineAsSinMotion_Timed(0.1f, eatTime, 3f*2f);
		jawEat.complete.DefineAsTimeLimit();

		Effect headEat = EffectManager.AddEffect(head, "MBehaviour", "localY", delayedBy:jawUp);
		headEat.motion.DefineAsSinMotion_Timed(0.05f, eatTime, 3f*2f);
		headEat.complete.DefineAsTimeLimit();

		float eatFinalWait = 0.75f;
		Effect jawHome = EffectManager.AddEffect(jaw, "MBehaviour", "localY", delayedBy:eatStart);
		// With a non-relative target of 0, the jaw returns to local y 0 wherever the earlier moves
		// left it.
		jawHome.targetIsRelative = false;
		jawHome.motion.DefineAsApproachMotion_Timed(0, eatFinalWait);
		jawHome.complete.DefineAsTimeLimit();

		Effect headHome = EffectManager.AddEffect(head, "MBehaviour", "localY", delayedBy:eatStart);
		headHome.targetIsRelative = false;
		headHome.motion.DefineAsApproachMotion_Timed(0, eatFinalWait);
		headHome.complete.DefineAsTimeLimit();

		// This last step waits on headHome. jawHome, which starts with it and has the same
		// duration, is not part of the chain.
		Effect destroy = EffectManager.AddEffect(transform, "Goblin", "scale", delayedBy:headHome);
		destroy.targetIsRelative = false;
		destroy.setValueAbsolutely = true;
		destroy.motion.DefineAsSinMotion_Timed(-2, 1f, 0.5f);
		destroy.complete.DefineAsTimeLimit();
		destroy.destroyGameObj = true;
	}

	void Update () {
	}
}
