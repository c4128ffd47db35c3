/*
 * Start adds a 1.5-second sin-motion effect on this object's scale, with a time-limit completion
 * and the flag to destroy the game object set.
 */
using UnityEngine;

public class PortalAppearEffect : MBehaviour {
  // Use this for initialization
	void Start () {
    Effect scale = EffectManager.AddEffect(transform, "PortalAppearEffect", "scale");
    scale.motion.DefineAsSinMotion_Timed(1f, 1.5f, 1.5f);
    scale.complete.DefineAsTimeLimit();
    scale.destroyGameObj = true;
	}
}
