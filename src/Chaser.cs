/*
 * A Follower that accelerates toward its follow target rather than snapping to it, grows its face
 * and starts its animated parts while following, and sends the player through a dream fade to
 * transferToScene at transferToDoor once a player-following chase comes within 2.5 units. Freezing
 * pauses the animation and the jackhammer audio. Dying stops the chase, plays a death clip and
 * stacks effects that shake the body and finally scale it out and destroy it.
 */
using UnityEngine;

public class Chaser : Follower {
	Transform face, stake;
	Chomp topChomp, btmChomp;
	SinPosition stakeSin;
	Spin eyeSpin;
	ScaleFlip[] flippers;
	/// <summary>
	/// Current velocity. It is reset to zero whenever following starts or stops, and Movement eases
	/// it toward moveSpeed along the direction to the target.
	/// </summary>
	Vector3 speed = Vector3.zero;
	public float accel = 2f;
	public AudioSource jackhammerAudio, gotEmAudio;
	AudioPlayer oneShots;
	public AudioClip deathClip;
	public string transferToScene = "Hell", transferToDoor = "ReturnPoint";
	bool gotEm;
	Vector3 defaultScale;
	bool dead, frozen;
	
	// Use this for initialization
	void Start () {
		// Commanded stops are ignored for this follower, because StopFollow returns early when
		// byCommand is set and this flag is false.
		listenToCommands = false;
		stake = transform.FindChild("Stake");
		stakeSin = stake.GetComponent<SinPosition>();
		face = transform.FindChild("Face");
		topChomp = face.FindChild("teeth_top").GetComponent<Chomp>();
		btmChomp = face.FindChild("teeth_btm").GetComponent<Chomp>();
		Transform eyes = face.FindChild("Eyes");
		eyeSpin = eyes.GetComponent<Spin>();
		flippers = eyes.GetComponentsInChildren<ScaleFlip>(true);
		defaultScale = face.localScale;
		// The face starts collapsed to zero, and RunState grows it back to defaultScale only while
		// following.
		face.localScale = Vector3.zero;
		SetEffects(false);
		oneShots = GetComponent<AudioPlayer>();
	}
	

	void SetEffects(bool enable) {
		// Once the player is caught, the effect components stay as they were.
		if(gotEm) {
			return;
		}
		stakeSin.enabled = enable;
		topChomp.enabled = enable;
		btmChomp.enabled = enable;
		eyeSpin.enabled = enable;
		foreach(ScaleFlip flipper in flippers) {
			flipper.enabled = enable;
		}
	}

	public void SetFreeze(bool setAs) {
		// Effects and audio are touched only while following, but RunState checks frozen on its
		// own, so movement and face scaling halt in any state.
		frozen = setAs;
		if(state == FollowState.following) {
			topChomp.enabled = !frozen;
			btmChomp.enabled = !frozen;
			eyeSpin.enabled = !frozen;
			stakeSin.enabled = !frozen;
			if(frozen) {
				jackhammerAudio.Pause();
			} else {
				jackhammerAudio.UnPause();
			}
		}
	}

	public void Die() {
		// Calls after the first do nothing.
		if(dead) {
			return;
		}
		AudioPlayer.CreateStandaloneSource(deathClip, transform.position, 0.65f, 1.5f, false, true);
		SetEffects(false);
		dead = true;
		// Calls the base version directly, so this class's override, with its jackhammer stop and
		// shutdown sound, does not run.
		base.StopFollow(true);
		Effect e;
		// head glitch
		e = EffectManager.AddEffect(face, "MBehaviour", "localY");
		e.motion.DefineAsSinMotion(20, 0.25f);
		e.complete.DefineAsPerpetual();		
		// roll spaz
		e = EffectManager.AddEffect(transform, "Chaser", "localEulerZ");
		e.motion.DefineAsSinMotion(60, 15);	
		e.complete.DefineAsPerpetual();
		// x line, then y dot
		e = EffectManager.AddEffect(transform, "Chaser", "scaleX");
		e.motion.DefineAsSinMotion_Timed(2, 1, 1);
		e.complete.DefineAsTimeLimit();
		// This effect is passed the previous scaleX effect and is marked to destroy the game
		// object; it approaches an absolute scale of 0 over 0.5 seconds.
		e = EffectManager.AddEffect(transform, "Chaser", "scaleX", e);
		e.targetIsRelative = false;
		e.destroyGameObj = true;
		e.motion.DefineAsApproachMotion_Timed(0, 0.5f);
		e.complete.DefineAsTimeLimit();
		// The imitator applies this final effect's motion value to scaleZ as well.
		EffectManager.AddImitator(e, "scaleZ");
	}

	internal override void StartFollow(Transform follow, bool isPlayer) {
		// Chasing always starts from rest.
		speed = Vector3.zero;
		SetEffects(true);
		followStart = Time.time;
		_followQ = ValidateQ(follow);
		_fTransform = follow.transform;
		_followQ.AddFollower(this);
		_followingPlayer = isPlayer;
		state = FollowState.following;
		jackhammerAudio.Play();
	}

	public override void StopFollow(bool correctTagalong = true, bool byCommand = false) {
		if(byCommand && !listenToCommands) {
			return;
		}
		speed = Vector3.zero;
		SetEffects(false);
		jackhammerAudio.Stop();
		oneShots.PlaySound("shutdown", 1f);
		base.StopFollow(correctTagalong, byCommand);
	}

	internal void ScaleFace(Vector3 scale, float rate) {
		// Moves at most rate units per second toward scale. At rate 10, a zero face reaches
		// (1,1,1), about 1.73 units away, in roughly 0.17 s.
		face.localScale = Vector3.MoveTowards(face.localScale, scale, rate * Time.deltaTime);
	}

	internal override void Movement() {
		Vector3 dir = _fTransform.position - transform.position;
		currentDist = dir.magnitude;
		dir = dir.normalized;
		float speedAligned = Vector3.Dot(speed.normalized, dir.normalized);
		float accelAdjustment = 1f + (1f - Mathf.Clamp01(speedAligned)) * 1.5f; // extra dampening when direction changes significantly
		// Clamping the alignment makes accelAdjustment 1 when already heading at the target and
		// 2.5 when moving sideways, moving away or at rest, so with accel 2 the velocity changes
		// by up to 5 units per second per second.
		speed = Vector3.MoveTowards(speed, moveSpeed * dir, Time.deltaTime * accel * accelAdjustment);
		transform.position += speed * Time.deltaTime;
	}
	void HuntPlayer() {
		// This fires once: gotEm blocks repeats and also halts RunState and SetEffects for good.
		if(currentDist < 2.5f && !gotEm && _followingPlayer) {
			gotEm = true;
			gotEmAudio.Play();
			Player player = Player.GetPlayer();
			player.DreamFadeIn(true, transferToScene, transferToDoor, true);
		}
	}
	internal override void RunState() {
		// Nothing runs once caught, dead or frozen, so the face scale and position stay where they
		// are.
		if(gotEm || dead || frozen) {
			return;
		}
		switch(state) {
			case FollowState.following:
				Follow();		
				ScaleFace(defaultScale, 10f);	
				HuntPlayer();
			break;
			case FollowState.not:
				ScaleFace(Vector3.zero, 10f);
			break;
		}
	}
}
