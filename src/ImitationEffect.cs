/*
 * Applies its motion's current value each frame without advancing it, then checks completion.
 */
using UnityEngine;

public class ImitationEffect : Effect {

	internal override void Active () {
		motion.ApplyValue(this);
		CheckCompletion();
	}
}
