/*
 * Drives a player character whose walk cycle is paced by how far it actually moves rather than by
 * input, and whose Special button picks up or puts down an item through holdSpot. Starter wires up
 * the foot and body hierarchy. Initialize chains the per-frame handlers onto ModeUpdate and picks
 * the sprite and animator by the gray scene setting. RunUpdate runs those handlers after
 * AnalyzeGround, and character cycling is refused with a fail sound.
 */
using UnityEngine;

public class OldFella : Player {
	//GAME ASSETS
	Transform head, leftFoot, rightFoot; MBehaviour bodyBehave; Vector3 defaultHeadPosition;
	float squishProg;
	Vector3 defaultScale;
	public Sprite normalHead, grayHead;
	public RuntimeAnimatorController normalAnimator, grayAnimator;
	public AudioPlayer pickupAudio, throwAudio; public AudioSource failAudio;
	
	internal override void Initialize() {
		//ROUTINE SETUP
		ModeUpdate += SelectionInput;
		ModeUpdate += DirectionInput;
		ModeUpdate += SpecialInput;
		ModeUpdate += ApplyForces;
		
		ModeUpdate += DeltaActions;
		SetFacing = SetFacingFromAxis;
		base.Initialize();
		
		head = body.FindChild("Head");
		bodyBehave = body.GetComponent<MBehaviour>();
		// Seeded so that the first DeltaActions measures no movement.
		lastPosition = transform.position;
		defaultHeadPosition = head.localPosition;
		defaultScale = transform.localScale;
		
		//CHANGE TO GRAY BY SCENE SETTINGS
		if(SceneInitializer.UsingGray()) {
			head.GetComponent<SpriteRenderer>().sprite = grayHead;
			body.GetComponent<Animator>().runtimeAnimatorController = grayAnimator;
		}
		else {
			head.GetComponent<SpriteRenderer>().sprite = normalHead;
			body.GetComponent<Animator>().runtimeAnimatorController = normalAnimator;
		}
	}
	
	int lastStepSide;
	float stepSize = 15f;
	void DeltaActions() {
		// The position change since last frame, passed through MyMath.multiplyVectors with
		// forward+right, advances the phase by its magnitude.
		float euclDist = MyMath.multiplyVectors(transform.position - lastPosition, Vector3.forward + Vector3.right).magnitude;
		if(euclDist != 0f) {
			squishProg += euclDist;
		}
		else {
			// At rest the phase eases at 2 per second toward the nearest multiple of pi, where sin
			// is 0. For example, 7.0/pi ≈ 2.23 rounds to 2, so it eases toward about 6.28 and feet
			// and head settle level.
			squishProg = Mathf.MoveTowards(squishProg, Mathf.Round(squishProg / Mathf.PI) * Mathf.PI, Time.deltaTime * 2);
		}
		float legProg = Mathf.Sin(squishProg);
		float neLP = Mathf.Abs(legProg);
		bodyBehave.scaleY = defaultScale.y - (neLP * 0.05f);
		lastPosition = transform.position;
		head.localPosition = defaultHeadPosition - Vector3.up * neLP * 0.15f;
		
		//FOOTSTEP SOUNDS
		float leftStep = Mathf.Clamp(legProg * stepSize, 0f, stepSize), rightStep = Mathf.Clamp(legProg * stepSize, -stepSize, 0f);
		// Mathf.Sign returns 1 for 0, so side is 2 while legProg is 0 or above and 0 while it is
		// negative; a footstep plays on each change.
		int side = (int)(Mathf.Sign(leftStep) + Mathf.Sign(rightStep));
		if(lastStepSide != side && footstepAudio != null) {
			// The argument grows with speed: speed 0 gives 0, speed 5 gives 0.5, and 14 or more
			// gives 0.8.
			footstepAudio.PlayRandomSound(1f - Mathf.Clamp(3 / (rig.velocity.magnitude + 1f), 0.2f, 1f));
			lastStepSide = side;
		}
		
		leftFoot.localEulerAngles = new Vector3(0f, 0f, leftStep);
		rightFoot.localEulerAngles = new Vector3(0f, 0f, rightStep);
	}
	
	internal override void Starter() {
		// RightFoot is found under LeftFoot and Body under RightFoot, so the body moves with both
		// feet.
		leftFoot = transform.FindChild("LeftFoot"); rightFoot = leftFoot.FindChild("RightFoot");
		body = rightFoot.FindChild("Body");
		defaultBodyPos = body.transform.localPosition;
		animator = body.GetComponent<Animator>();
		animator.Play("Idle");
		surfaceMask = 1 << LayerMask.NameToLayer("Surface");
	}
	
	internal override void SpecialInput() {
		if(!inTransition && Input.GetButtonDown("Special")) {
			if(!usingSpecial) {
				StartSpecial();
			}
			else {
				EndSpecial();
			}
		}
	}
	
	internal override void StartSpecial() {
		animator.Play("PickUp");
		AttemptInteract();
		pickupAudio.PlayRandomSound();
		// usingSpecial is set only if AttemptInteract left an item in holdSpot, so after a failed
		// pickup the next press tries again.
		if(holdSpot.hasItem()) {
			animator.SetBool("holdingSomething", true);
			usingSpecial = true;
		}
		else {
			animator.SetBool("holdingSomething", false);
		}
	}
	
	internal override void SelectionInput() {
		if(Input.GetButtonDown("SelectCharacter")) {
			failAudio.Play();
		}
	}
	
	internal override void EndSpecial() {
		animator.Play("PutDown");
		usingSpecial = false;
		if(holdSpot.hasItem()) {
			throwAudio.PlayRandomSound();
			// Only the first held item is put down and removed.
			PutDownPickUp(holdSpot.GetItem(0), true);
			holdSpot.RemoveItem(0);
			animator.SetBool("holdingSomething", false);
		}
	}
	
	internal override void HandleCollision(Collision other) {
		if(!onGround &&
			other.gameObject.layer == LayerMask.NameToLayer("Surface") &&
			Vector3.Dot(other.contacts[0].normal, Vector3.up) > 0.2f)
		{
			// Same landing test as Lanterna's, but the strength is always 1 whatever the impact
			// speed.
			Land(other.contacts[0].normal, 1f);
		}
	}
	
	internal override void DirectionInput() {
		hAxis = Input.GetAxis("Horizontal"); vAxis = Input.GetAxis("Vertical");
		p_hAxis = hAxis == 0? 0 : Mathf.Sign(hAxis); p_vAxis = vAxis == 0? 0 : Mathf.Sign(vAxis);
		SetFacing();
	}
	
	internal override void RunUpdate() {
		AnalyzeGround();
		ModeUpdate();
	}
}
