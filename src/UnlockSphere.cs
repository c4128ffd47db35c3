/*
 * At start plays a timed sine pulse on the sphere's scale. The first Player-layer object to enter
 * its trigger passes unlock and resourcePath to CharacterSelect.UnlockSingle, pauses the pulse,
 * chains a pop and a shrink to zero that destroys the sphere, and replaces the current player with
 * prefab. The used flag stops repeat triggers while the sphere remains.
 */
using UnityEngine;

public class UnlockSphere : MBehaviour {

	public Unlocks unlock;
	public Player prefab;
	public string resourcePath;

	bool used = false;

	Effect spawnEffect;

	void Start(){
		spawnEffect = EffectManager.AddEffect(transform, "MBehaviour", "scale");
		spawnEffect.motion.DefineAsSinMotion_Timed(900, 0.5f, 1);
		spawnEffect.complete.DefineAsTimeLimit();
	}

	void OnTriggerEnter(Collider other){
		if(!used && other.gameObject.layer == LayerMask.NameToLayer("Player")){

			if(spawnEffect != null){
				spawnEffect.Pause();
			}

			//Unlock
			CharacterSelect.UnlockSingle(unlock, resourcePath);
			used = true;

			//Pop and replace character
      Effect end = EffectManager.AddEffect(transform, "UnlockSphere", "scaleX");
      end.motion.DefineAsSinMotion_Timed(400, 0.25f, 1);
      end.complete.DefineAsTimeLimit();
      EffectManager.AddImitator(end, "scaleY");
      EffectManager.AddImitator(end, "scaleZ");

      // The shrink waits for the pop and uses an absolute target so the scale reaches zero before
      // the object is destroyed.
      end = EffectManager.AddEffect(transform, "UnlockSphere", "scaleX", end);

      end.targetIsRelative = false;
      end.motion.DefineAsApproachMotion_Timed(0, 0.2f);
      end.complete.DefineAsTimeLimit();
      end.destroyGameObj = true;
      EffectManager.AddImitator(end, "scaleY");
      EffectManager.AddImitator(end, "scaleZ");

			CharacterSelect.ReplacePlayer(Player.GetPlayer(), prefab, false);
		}
	}
}
