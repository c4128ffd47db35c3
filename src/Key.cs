/*
 * Animates the key's scale toward 1 when set active and toward 0 when set inactive. Each effect is
 * made on first use with an absolute target and is reset on later calls rather than created again.
 */
using UnityEngine;

public class Key : MBehaviour
{
	public Key()
	{

	}

	Effect shrink, grow;

	// Use this for initialization
	void Start ()
	{
	
	}

	public void SetActive(bool isActive)
	{
		if(isActive)
		{
			if(grow == null)
			{
				grow = EffectManager.AddEffect(this.transform, "MBehaviour", "scale");
				grow.targetIsRelative = false;
				grow.motion.DefineAsApproachMotion_Timed(1, 0.1f);
				grow.complete.DefineAsTimeLimit();
			}
			else
			{
				EffectManager.ResetEffects(grow);
			}
		}
		else
		{
			if(shrink == null)
			{
				shrink = EffectManager.AddEffect(this.transform, "MBehaviour", "scale");
				shrink.targetIsRelative = false;
				shrink.motion.DefineAsApproachMotion_Timed(0, 0.1f);
				shrink.complete.DefineAsTimeLimit();
			}
			else
			{
				EffectManager.ResetEffects(shrink);
			}
		}
	}

	// Update is called once per frame
	void Update ()
	{
	
	}
}
