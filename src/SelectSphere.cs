/*
 * Animates a selectable sphere's scale and position through reveal, active, hide and chosen
 * phases. Each phase records its scale effects on first use and resets them on later calls,
 * pausing the effect sets of the phases it replaces. Active mode sets the material's _Rate to 1
 * and runs a perpetual sine bounce on all three scale axes; Chosen grows the sphere to 600,
 * shrinks it to zero and returns the grow effect. Update slides the local position toward
 * targetPosition at speed units per second.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectSphere : MBehaviour {

	public float speed = 5;
	public Vector3 targetPosition = Vector3.zero;

	Effect[] revealEffects = null;
	Effect[] activeEffects = null;

	Effect[] hideEffects = null;
	Effect[] chosenEffects = null;

	Vector3 defaultScale;
	void Awake(){
		defaultScale = transform.localScale;
	}

	bool _isActive = false;
	public void SetAsActive(bool isActive){

		// Hide reads this flag and leaves an active sphere at full scale.
		_isActive = isActive;


		Renderer gfx = GetComponent<Renderer>();

		if(isActive){
			
			// Renderer.material gives this renderer its own material instance, so the _Rate change
			// affects only this sphere.
			gfx.material.SetFloat("_Rate", 1);

		  StartActiveEffects();
		
		}else{

			gfx.material.SetFloat("_Rate", 0);
  	    
         //Reset scale and pause active effects
  	    gfx.transform.localScale = defaultScale;
  	    if(activeEffects != null){
  	    	EffectManager.PauseEffects(activeEffects);
  	    }
		}
	}

	void StartActiveEffects(){

	  //Pause Reveal Effects
	  EffectManager.PauseEffects(revealEffects);

     //Start Active Effects
	  transform.localScale = defaultScale;
	  if(activeEffects == null){
     EffectManager.BeginRecording();

     EffectManager.defaultBools.removeOnComplete = false;  

     //Bounce
     Effect bounce = EffectManager.AddEffect(transform, "SelectSphere", "scaleX");
     bounce.motion.DefineAsSinMotion(2, 50);
     bounce.complete.DefineAsPerpetual();

     // The bounce is relative and not set absolutely, and the imitators apply it to scaleY and
     // scaleZ as well.
     bounce.targetIsRelative = true;
     bounce.setValueAbsolutely = false;
     EffectManager.AddImitator(bounce, "scaleY");
     EffectManager.AddImitator(bounce, "scaleZ");

     EffectManager.EndRecording();

     activeEffects = EffectManager.recordedEffects.ToArray();
	  }else{
	  	EffectManager.ResetEffects(activeEffects);
	  }
	}

	public void Reveal(){

		//Pause Hide and Chosen Effects
	  EffectManager.PauseEffects(hideEffects);
	  EffectManager.PauseEffects(chosenEffects);

     //Start Reveal Effects
	  transform.localScale = Vector3.zero;
	  if(revealEffects == null){
       revealEffects = AddScaleEffects(defaultScale.x, 0.5f).ToArray();
     }else{
     	EffectManager.ResetEffects(revealEffects);
     }
	}

	public void Hide(){

	 //Pause Reveal  and active Effects
	  EffectManager.PauseEffects(revealEffects);
	  EffectManager.PauseEffects(activeEffects);
	  EffectManager.PauseEffects(chosenEffects);

     // A hidden sphere slides back to its parent's origin.
     targetPosition = Vector3.zero;

     //Start Hide effects
	  transform.localScale = defaultScale;
	  // An active sphere skips the hide effects and stays at defaultScale.
	  if(!_isActive){
		   if(hideEffects == null){
	       hideEffects = AddScaleEffects(0, 0.5f).ToArray();
	     }else{
	       EffectManager.ResetEffects(hideEffects);	
     	 }
	  }
	}

	/// <summary>
	/// Records one timed approach of scaleX to an absolute target, copied to Y and Z by imitators
	/// and optionally delayed by the given effects, and returns the recorded effects.
	/// </summary>
	List<Effect> AddScaleEffects(float target, float timeLimit, bool removeOnComplete = false, params Effect[] delayedBy){
		EffectManager.BeginRecording();

     EffectManager.defaultBools.removeOnComplete = removeOnComplete;

	  //Grow
     Effect grow = EffectManager.AddEffect(transform, "SelectSphere", "scaleX", delayedBy);
     grow.motion.DefineAsApproachMotion_Timed(target, timeLimit);
     grow.complete.DefineAsTimeLimit();

     grow.targetIsRelative = false;
     EffectManager.AddImitator(grow, "scaleY");
     EffectManager.AddImitator(grow, "scaleZ");   

      EffectManager.EndRecording();

      return EffectManager.recordedEffects;
	}

	public Effect Chosen(){
		EffectManager.PauseEffects(revealEffects);
		EffectManager.PauseEffects(activeEffects);

		if(chosenEffects == null){

      // Shrink is delayed by grow[0], so the sphere swells to 600 over 0.5 seconds and then falls
      // to zero over 0.25 seconds.
      List<Effect> grow = AddScaleEffects(600, 0.5f);
      List<Effect> shrink = AddScaleEffects(0, 0.25f, false, grow[0]);	

      grow.AddRange(shrink);

      chosenEffects = grow.ToArray();

		}else{
			EffectManager.ResetEffects(chosenEffects);
		}

		// chosenEffects[0] is the scaleX grow effect.
		return chosenEffects[0];
	}

	void Update(){
		// Moves at most speed × deltaTime per frame, so it stops exactly on targetPosition.
		transform.localPosition = Vector3.MoveTowards(transform.localPosition, targetPosition, speed*Time.deltaTime);
	}
}
