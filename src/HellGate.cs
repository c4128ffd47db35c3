/*
 * An altar whose unlock raises a child iron gate with a timed effect and plays clip 0, instead of
 * spawning a prefab; Update clears isOpening once that effect completes.
 */
using UnityEngine;

public class HellGate : Altar
{
	Transform ironGate;
	Effect openEffect;
	bool isOpening;

	// Use this for initialization
	void Start () 
	{
		ironGate = transform.FindChild("IronGate");
	}

	public override void Unlock()
	{
		if (!hasSpawned)
		{
			openEffect = EffectManager.AddEffect(ironGate, "MBehaviour", "localY");
			openEffect.targetIsRelative = false;
            openEffect.motion.DefineAsApproachMotion_Timed(75, 7.25f);
			openEffect.complete.DefineAsTimeLimit();
            collectionAudio.PlaySound(0);
			hasSpawned = true;
			isOpening = true;
		}
	}

	void Update()
	{
		if (isOpening && openEffect.isComplete)
		{
			isOpening = false;
		}
	}
}
