/*
 * Drives a lantern-headed, four-legged player character. Initialize chains per-frame handlers onto
 * ModeUpdate, and RunUpdate runs them after AnalyzeGround: read input, turn the body, apply
 * forces, then animate legs, tail and footsteps from an accumulated phase. The Special button
 * toggles the lantern. Turning it on lights it at once and replays a pop-in animation; turning it
 * off replays a scale-out and leaves the light on until WaitForScaleOut sees that finish. Each
 * effect set is recorded on its first use and reset on later toggles.
 */
using UnityEngine;

public class Lanterna : Player {
	//GAME ASSETS
	Transform rightLeg_F, leftLeg_F, rightLeg_R, leftLeg_R, horseTail; Vector3 tail_defaultPos;
	Transform head,
		hat, flame, rTransform;
	
	MeshRenderer headRender, flameRender, sphereRender;
	MBehaviour root;
	Repellant repellant;
	Behaviour halo;
	Light pLight;
	
	public Sprite footDownSprite, footUpSprite;
	
	//STAT VARS
	float squishProg;
	Effect[] onEffects, offEffects;
	Effect scaleOut;
	bool rightStep;
	
	//FINAL VARS
	Vector3 inheritedFacing = Vector3.forward;
	/// <summary>
	/// Leg swing limits in degrees: a leg may swing back to 110 but forward only to 20, and
	/// reaching -20 is also what triggers a footstep.
	/// </summary>
	const float legDeg_MAX = 110f, legDeg_MIN = 20f;
	
	internal override void Initialize() {
		///ROUTINE SETUP
		ModeUpdate += SelectionInput;
		ModeUpdate += DirectionInput;
		ModeUpdate += SpecialInput;
		ModeUpdate += ApplyForces;
		
		ModeUpdate += DeltaActions;
		SetFacing = SetFacingByRotation;
		base.Initialize();
		
		//FIND BODY PARTS
		root = body.FindChild("BodyRoot").GetComponent<MBehaviour>();
		rightLeg_F = root.transform.FindChild("RightLeg");
		leftLeg_F = root.transform.FindChild("LeftLeg");
		rightLeg_R = root.transform.FindChild("RightLeg_rear");
		leftLeg_R = root.transform.FindChild("LeftLeg_rear");
		horseTail = root.transform.FindChild("HorseTail");
		tail_defaultPos = horseTail.localPosition;
		
		head = root.transform.FindChild("LanternBody").FindChild("LanternGlass");
		headRender = head.GetComponent<MeshRenderer>();
		hat = head.FindChild("LanternHat");
		
		flame = head.FindChild("Flame"); flameRender = flame.GetComponent<MeshRenderer>();
		rTransform = head.FindChild("RepelTransform");
		Transform rep = rTransform.FindChild("Repellant");
		repellant = rep.GetComponent<Repellant>();
		halo = rep.GetComponent("Halo") as Behaviour;
		sphereRender = rep.FindChild("sphere_smooth").GetComponent<MeshRenderer>();
		pLight = rep.GetComponentInChildren<Light>();
		
		// Must run after the lookups above because it uses the light, halo, renderers and repel
		// transform; the lantern therefore starts lit, and the on-animation is recorded here.
		StartSpecial();
	}
	
	internal override void Inherit(Player p) {
		base.Inherit(p);
		// Faces away from the last input. It is stored rather than applied, then set on body by
		// InheritFacing during the next ModeUpdate, which unsubscribes itself so it runs once.
		inheritedFacing = -Player.lastInput.normalized;
		ModeUpdate += InheritFacing;
	}
	
	void InheritFacing() {
		body.right = inheritedFacing;
		ModeUpdate -= InheritFacing;
	}
	
	void DeltaActions() {
		// The phase advances at up to 15 radians per second at full input weight (clamped to 0..1)
		// and stops with no input, freezing the legs mid-pose.
		squishProg += Mathf.Clamp01(inputWeight) * Time.deltaTime * 15f;
		float legProg_R = Mathf.Sin(squishProg),
			legProg_L = Mathf.Sin(squishProg - 0.75f);
		float neLP = Mathf.Abs(legProg_R);
		// Squashes the body to between 1 and 0.95 of its height, lowest at each peak of the
		// stride.
		root.scaleY = 1f - (neLP * 0.05f);
		lastPosition = transform.position;
		
		// Only Z is replaced; X and Y keep their current angles. Example: legProg_R 0.5 gives 55
		// degrees, clamped to 20; -0.5 gives -55, which is inside the range.
		rightLeg_F.localRotation = Quaternion.Euler(rightLeg_F.localEulerAngles.x, rightLeg_F.localEulerAngles.y, Mathf.Clamp(legProg_R * legDeg_MAX, -legDeg_MAX, legDeg_MIN));
		rightLeg_R.localRotation = Quaternion.Euler(rightLeg_R.localEulerAngles.x, rightLeg_R.localEulerAngles.y, -Mathf.Clamp(legProg_L * legDeg_MAX, -legDeg_MAX, legDeg_MIN));
		
		leftLeg_F.localRotation = Quaternion.Euler(leftLeg_F.localEulerAngles.x, leftLeg_F.localEulerAngles.y, Mathf.Clamp(-legProg_R * legDeg_MAX, -legDeg_MAX, legDeg_MIN));
		leftLeg_R.localRotation = Quaternion.Euler(leftLeg_R.localEulerAngles.x, leftLeg_R.localEulerAngles.y, -Mathf.Clamp(-legProg_L * legDeg_MAX, -legDeg_MAX, legDeg_MIN));
		
		// The tail rises by up to 0.2 from its rest position and tilts by up to -5 degrees in step
		// with the squash.
		horseTail.localPosition = tail_defaultPos + Vector3.up * neLP * 0.2f;
		horseTail.localRotation = Quaternion.Euler(horseTail.localEulerAngles.x, horseTail.localEulerAngles.y, neLP * -5f);
		
		//FOOTSTEP SOUNDS
		if(rightStep && legProg_R * legDeg_MAX <= -legDeg_MIN) {
			//START LEFT STEP
			footstepAudio.PlayRandomSound();
			// A step fires once legProg_R falls to about -0.18 (-20/110), then the flag flips so
			// the next step waits for about +0.18; the gap between the two thresholds keeps one
			// crossing from sounding twice.
			rightStep = false;
			SetLegSprites(false);
		}
		else if(!rightStep && -legProg_R * legDeg_MAX <= -legDeg_MIN) {
			//START RIGHT STEP
			footstepAudio.PlayRandomSound();
			rightStep = true;
			SetLegSprites(true);
		}
	}
	
	void SetLegSprites(bool rightDown) {
		// rightDown true puts footUp on the left legs and footDown on the right legs; false swaps
		// them.
		Sprite normal = rightDown ? footUpSprite : footDownSprite;
		Sprite swing = rightDown ? footDownSprite : footUpSprite;
		leftLeg_F.GetComponent<SpriteRenderer>().sprite = normal;
		leftLeg_R.GetComponent<SpriteRenderer>().sprite = normal;
		rightLeg_F.GetComponent<SpriteRenderer>().sprite = swing;
		rightLeg_R.GetComponent<SpriteRenderer>().sprite = swing;
	}
	
	void SetFacingByRotation() {
		if(p_hAxis != 0f || p_vAxis != 0f) {
			// Only the signs of the axes are used, so the target is one of eight directions;
			// body.right turns toward it by at most 2 radians per second.
			Vector3 target = Vector3.left * p_hAxis + Vector3.back * p_vAxis;
			body.right = Vector3.RotateTowards(body.right, target, Time.deltaTime * 2f, Time.deltaTime * 2f);
		}
	}
	
	//RUN UPDATE FUNCTIONS
	//Profile Select Updates
	internal override void SelectionInput() {
		if(Input.GetButtonDown("SelectCharacter")) {
			// The negated sign of the axis gives the cycle direction, -1 or 1, and the same value
			// steps the cycle sound sequence.
			int input = -(int)Mathf.Sign(Input.GetAxis("SelectCharacter"));
			CycleCharacter(input);
			cycleAudio.PlaySoundSequentially(input);
		}
		else if(CharacterSelect.isChoosing && Input.GetButtonDown("Special")) {
			CharacterSelect.ChooseCurrent(this);
			oneShots.PlaySound("cycle_select");
		}
	}
	
	//Direction input sets the facing of that character
	internal override void DirectionInput() {
		hAxis = Input.GetAxis("Horizontal"); vAxis = Input.GetAxis("Vertical");
		p_hAxis = hAxis == 0? 0 : Mathf.Sign(hAxis); p_vAxis = vAxis == 0? 0 : Mathf.Sign(vAxis);
		SetFacing();
	}
	
	//Special input changes the state of the special ability
	internal override void SpecialInput() {
		if(Input.GetButtonDown("Special")) {
			if(!usingSpecial) {
				StartSpecial();
			}
			else {
				EndSpecial();
			}
		}
	}
	
	void SetLantern(bool asOn) {
		pLight.enabled = sphereRender.enabled = halo.enabled = repellant.enabled = flameRender.enabled = asOn;
		if(asOn) {
			//SOUND
			oneShots.PlaySound("lampChain");
			specialAudio.PlaySound("light_A");
		}
	}
	
	internal override void StartSpecial() {
		usingSpecial = true;
		SetEmission(0.2f);
		SetLantern(true);
		//ANIMATION
		ModeUpdate -= WaitForScaleOut;
		EffectManager.PauseEffects(offEffects);
		if(onEffects == null) {
			//Record Animation
			EffectManager.defaultBools.removeOnComplete = false;
			EffectManager.BeginRecording();
			
			//Hat Top rotation
			Effect effect = EffectManager.AddEffect(hat, "MBehaviour", "eulerX");
			effect.motion.DefineAsSinMotion_Timed(5f, 0.2f, 4f);
			effect.complete.DefineAsTimeLimit();
			
			//Scale up the flame repellant
			rTransform.localScale = Vector3.zero;
			effect = EffectManager.AddEffect(rTransform, "MBehaviour", "scaleX");
			effect.targetIsRelative = false; effect.setValueAbsolutely = true;
			effect.motion.DefineAsApproachMotion_Timed(1f, 0.125f);
			effect.complete.DefineAsTimeLimit();
			EffectManager.AddImitator(effect, "scaleY");
			EffectManager.AddImitator(effect, "scaleZ");
			
			//End recording
			EffectManager.EndRecording();
			onEffects = EffectManager.recordedEffects.ToArray();
		}
		else {
			// Zeroed again so the replayed grow starts from nothing, even if a scale-out left it
			// partly shrunk.
			rTransform.localScale = Vector3.zero;
			EffectManager.ResetEffects(onEffects);
		}
	}
	
	internal override void EndSpecial() {
		usingSpecial = false;
		SetEmission(0f);
		//ANIMATION
		EffectManager.PauseEffects(onEffects);
		specialAudio.PlaySound("light_B");
		if(offEffects == null) {
			//Record animation
			EffectManager.defaultBools.removeOnComplete = false;
			EffectManager.BeginRecording();
			
			//Scale out the flame repellant
			Effect repOut = EffectManager.AddEffect(rTransform, "MBehaviour", "scaleX");
			repOut.targetIsRelative = false;
			repOut.motion.DefineAsApproachMotion_Timed(0f, 0.25f);
			repOut.complete.DefineAsTimeLimit();
			// Kept so that WaitForScaleOut can poll this effect's completion.
			scaleOut = repOut;
			EffectManager.AddImitator(repOut, "scaleY");
			EffectManager.AddImitator(repOut, "scaleZ");
			
			//Squish downward
			Effect squish = EffectManager.AddEffect(body, "MBehaviour", "scaleY");
			squish.targetIsRelative = false;
			squish.motion.DefineAsSinMotion_Timed(-0.35f, 0.2f, 1f);
			squish.complete.DefineAsTimeLimit();
			
			//End recording
			EffectManager.EndRecording();
			offEffects = EffectManager.recordedEffects.ToArray();
		}
		else EffectManager.ResetEffects(offEffects);
		//Begin waiting for animation to complete to remove flame
		ModeUpdate += WaitForScaleOut;
	}
	
	void SetEmission(float strength) {
		ColorPalette.SetMaterialColor(headRender.material, strength, "_EmissionColor");
	}
	
	void WaitForScaleOut() {
		if(scaleOut.isComplete) SetLantern(false);
	}
	
	internal override void RunUpdate() {
		AnalyzeGround();
		ModeUpdate();
	}
	
	internal override void HandleCollision(Collision other) {
		if(!onGround &&
			other.gameObject.layer == LayerMask.NameToLayer("Surface") &&
			Vector3.Dot(other.contacts[0].normal, Vector3.up) > 0.2f)
		{
			// Lands only when airborne on the Surface layer with a contact normal whose dot with
			// up exceeds 0.2. Strength is speed times 0.05, clamped to 1, times 0.75: speed 10
			// gives 0.375, and 20 or more gives 0.75.
			Land(other.contacts[0].normal, Mathf.Clamp01(other.relativeVelocity.magnitude * 0.05f) * 0.75f);
		}
	}
}
