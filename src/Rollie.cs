/*
 * Drives a player character that rolls on two rollers and hovers while the Special button is held.
 * Initialize adds the selection, direction, special and force handlers to ModeUpdate, and
 * RunUpdate runs ground analysis, those handlers, air drag, hover alignment, roller spin and audio
 * in that order. StartSpecial and EndSpecial switch gravity, acceleration and ring spawning, and
 * each pauses the other's effect set; each set is recorded on first use and reset on later uses.
 * While hovering, AlignWithGround eases the body toward hoverY and SpawnRings cycles through a
 * fixed pool of rings beneath it.
 */
using UnityEngine;

public class Rollie : Player{

	Transform axle, roller_L, roller_R, bodyPivot, head;
  public AudioPlayer backFootsteps;

  /// <summary>
  /// Minimum seconds between ring spawns; SpawnRings compares it with Time.time - lastSpawn.
  /// </summary>
  const float spawnGap = 0.15f;
  float lastSpawn = 0;
  int ringIndex = 0;
  /// <summary>
  /// hoverY is the world height the body is eased toward while hovering; takeoff, ground below and
  /// falling all adjust it.
  /// </summary>
  float defaultAccel, hoverY;
  int hoverMask;

  public float wait = 0;

  /// <summary>
  /// Front and back footstep counters accumulate axis input; a sound plays each time a counter has
  /// grown by 10 since its last click.
  /// </summary>
  float clickDist = 0;
  float bClickDist = 0;
  float lastClick = 0;
  float bLastClick = 0;

  //Settings
  public float hoverHeight = 1;
  public float specialAcceleration = 250;
  public float turnRate = 4;
  public float hoverFallRate = 2;
  public float airDrag = 0.25f;

  //Leg extension
  float defaultLegReach;


  public HoverRing ringPrefab;
  private HoverRing[] rings;
  /// <summary>
  /// Builds a new pool of quantity rings; HasBeenTransferred calls it again, replacing the array.
  /// </summary>
  void InitRings(int quantity){
    rings = new HoverRing[quantity];
    for(int i=0; i<quantity; i++){
      rings[i] = Instantiate(ringPrefab);
    }
  }

  internal override void Initialize(){
    // Multicast delegates run in the order they were added, so each update reads selection, then
    // direction, then special input, then applies forces.
    ModeUpdate += SelectionInput;
    ModeUpdate += DirectionInput;
    ModeUpdate += SpecialInput;
    ModeUpdate += ApplyForces;

    SetFacing = SetFacingFromInput;

    base.Initialize();

    axle = body.FindChild("Roller_axle");
    roller_L = axle.FindChild("Roller.L");
    roller_R = axle.FindChild("Roller.R");
    bodyPivot = body.FindChild("BodyPivot");
    head = bodyPivot.FindChild("BodyMesh").FindChild("Head");

    lastPosition = transform.position;

    // Bitmask of the Surface and Environment layers, used by the hover raycasts in SpawnRings and
    // AlignWithGround.
    hoverMask = 
    (1 << LayerMask.NameToLayer("Surface")) | 
    (1 << LayerMask.NameToLayer("Environment"));

    defaultLegReach = legReach;
    defaultAccel = acceleration;

    InitRings(12);

    // The special sound starts now and is muted; StartSpecial and EndSpecial then only switch its
    // volume between 1 and 0.
    specialAudio.PlaySound(0);
    specialAudio.audioSrc.volume = 0;
  }

  public override void HasBeenTransferred(bool wakeUp = false){
    base.HasBeenTransferred(wakeUp);

    // A transfer ends any hover and builds a fresh ring pool.
    EndSpecial();
    InitRings(12);
  }

  internal override void Inherit(Player p){
    base.Inherit(p);

    // Faces along lastInput once base inheritance has run.
    transform.forward = lastInput.normalized;
  }


  //INPUTS
  internal override void SpecialInput(){
    if(Input.GetButtonDown("Special")){
      StartSpecial();
    }else if(Input.GetButtonUp("Special")){
      EndSpecial();
    }
  }

  //Rise Effects
  Effect[] riseEffects = null;
  internal override void StartSpecial(){
    // Hovering turns gravity off, adds SpawnRings to the per-update handlers and swaps in
    // specialAcceleration; EndSpecial undoes each of these.
    usingSpecial = true;
    rig.useGravity = false;
    ModeUpdate += SpawnRings;

    acceleration = specialAcceleration;

    //Pause lower effects
    EffectManager.PauseEffects(lowerEffects);

    specialAudio.audioSrc.volume = 1;

    // Each rise is timed, and the effect passed last to AddEffect delays the perpetual sine on the
    // same property until the rise ends.
    if(riseEffects == null){
      EffectManager.BeginRecording();

      // These defaults are set inside the recording so the effects stay after completing and use
      // absolute targets.
      EffectManager.defaultBools.removeOnComplete = false;
      EffectManager.defaultBools.targetIsRelative = false;

      //bodyPivot rises
      Effect bodyRise = EffectManager.AddEffect(bodyPivot, "MBehaviour", "localY");
      bodyRise.motion.DefineAsApproachMotion_Timed(1.25f, 0.5f);
      bodyRise.complete.DefineAsTimeLimit();

      Effect bodyHover = EffectManager.AddEffect(bodyPivot, "MBehaviour", "localY", bodyRise);
      bodyHover.motion.DefineAsSinMotion(1f, 0.25f);
      bodyHover.complete.DefineAsPerpetual();

      //Axle rises
      Effect axleRise = EffectManager.AddEffect(axle, "MBehaviour", "localY");
      axleRise.motion.DefineAsApproachMotion_Timed(0.75f, 0.35f);
      axleRise.complete.DefineAsTimeLimit();

      Effect axleShake = EffectManager.AddEffect(axle, "MBehaviour", "scaleX", axleRise);
      axleShake.motion.DefineAsSinMotion(10f, 10);
      axleShake.complete.DefineAsPerpetual();

      EffectManager.EndRecording();

      riseEffects = EffectManager.recordedEffects.ToArray();
    }else{
      EffectManager.ResetEffects(riseEffects);
    }

    // From the ground, leg reach grows by hoverHeight and hoverY is set above the body: rig y 2
    // with hoverHeight 1 gives hoverY 3. Mid-air, hoverY can only drop to the current height plus
    // hoverHeight, so pressing again never lifts above the previous target.
    if(onGround){
      oneShots.PlaySound("takeOff");
      StopFollowers();

      SetBPReach(defaultLegReach + hoverHeight);

      hoverY = rig.position.y + hoverHeight;
    }else{
      float currentY = transform.position.y + hoverHeight;
      if(currentY < hoverY){
        hoverY = currentY;
      }
    }
  }

  //Lower Effects
  Effect[] lowerEffects = null;
  Effect pulseEffect;
  internal override void EndSpecial(){
    specialAudio.audioSrc.volume = 0;
    usingSpecial = false;
    rig.useGravity = true;
    ModeUpdate -= SpawnRings;

    acceleration = defaultAccel;
    // wait starts at zero; brainDescent below moves it toward 1 over 0.1 seconds, and the body
    // lowering is delayed by that effect.
    wait = 0;

    //Pause raise effects
    EffectManager.PauseEffects(riseEffects);

    SetBPReach(defaultLegReach);

    // Lower effects are recorded once: body and axle drop to local y 0, and the axle's scaleX then
    // approaches 10 at rate 100, completing when it equals the target.
    if(lowerEffects == null){
      EffectManager.BeginRecording();

      EffectManager.defaultBools.removeOnComplete = false;
      EffectManager.defaultBools.targetIsRelative = false;

      //Rollie's brain descends before anything
      Effect brainDescent = EffectManager.AddEffect(transform, "Rollie", "wait");
      brainDescent.motion.DefineAsApproachMotion_Timed(1, 0.1f);
      brainDescent.complete.DefineAsTimeLimit();

      //bodyPivot lowers
      Effect bodyLower = EffectManager.AddEffect(bodyPivot, "MBehaviour", "localY", brainDescent);
      bodyLower.motion.DefineAsApproachMotion_Timed(0, 0.2f);
      bodyLower.complete.DefineAsTimeLimit();

      //Axle lowers
      Effect axleLower = EffectManager.AddEffect(axle, "MBehaviour", "localY");
      axleLower.motion.DefineAsApproachMotion_Timed(0, 0.2f);
      axleLower.complete.DefineAsTimeLimit();

      Effect axleStudder = EffectManager.AddEffect(axle, "MBehaviour", "scaleX", axleLower);
      axleStudder.motion.DefineAsApproachMotion(10, 100);
      axleStudder.complete.DefineAsValueTarget(TargetCondition.equal);

      EffectManager.EndRecording();

      lowerEffects = EffectManager.recordedEffects.ToArray();
    }else{
      EffectManager.ResetEffects(lowerEffects);
    }
  }


  //Separate input settings that are fit for the character
  internal override void DirectionInput(){
    hAxis = Input.GetAxis("Horizontal");
    vAxis = Input.GetAxis("Vertical");

    // Sign-only copies of the axes, always -1, 0 or 1; an axis of 0.3 gives 1.
    p_hAxis = (hAxis == 0 ? 0 : Mathf.Sign(hAxis));
    p_vAxis = (vAxis == 0 ? 0 : Mathf.Sign(vAxis));

    SetFacing();
  }

  internal void SetFacingFromInput(){
    // Transform.Rotate takes degrees, so the body turns turnRate degrees per second at full
    // horizontal input; the pivot tilts up to 10 degrees with vertical input, and the rollers spin
    // opposite ways only when not hovering.
    float rate = turnRate * Time.deltaTime;
    transform.Rotate(Vector3.up*hAxis*rate);

    bodyPivot.localRotation = Quaternion.Euler(Vector3.right*vAxis*10);

    if(!usingSpecial){
      roller_L.Rotate(Vector3.right*hAxis*rate);
      roller_R.Rotate(Vector3.left*hAxis*rate);
    }
  }

  //Forces

  internal override void ApplyForces(){
    //Hill climb multiplier should be between 1 and 1 + hillClimbStrength
    float climbMod = 1 + (1-Mathf.Clamp01(Vector3.Dot(groundNormal, Vector3.up))) * hillClimbStrength;

    // Level ground gives a dot of 1 and climbMod 1; a normal with dot 0.5 gives 1 + 0.5 ×
    // hillClimbStrength. In the air airControl replaces it.
    float mod = (onGround ? climbMod : airControl) * Time.deltaTime;

    Vector3 forward = Vector3.ProjectOnPlane(body.forward, groundNormal);

    // The probe distance is a tenth of the force about to be applied; AdjustMultiplierAgainstWall
    // checks along the direction of vertical input and its result replaces mod.
    float testDist = Mathf.Abs(vAxis*acceleration*mod*0.1f);

    mod = AdjustMultiplierAgainstWall(forward*Mathf.Sign(vAxis), mod, testDist);

    // ForceMode.Acceleration ignores the rigidbody's mass.
    rig.AddForce(forward*vAxis*acceleration*mod, ForceMode.Acceleration);
  }

  internal override void AdjustToNormalChanges(){
    if(groundNormal != prevGroundNormal && !usingSpecial){

      // && binds tighter than ||: velocity is flattened onto new ground when moving into it after
      // a turn of the normal that is not sharp (dot above 0.2), or whenever correctToNormal is
      // set; hovering skips this.
      if(Vector3.Dot(rig.velocity.normalized, groundNormal) < 0 && Vector3.Dot(groundNormal, prevGroundNormal) > 0.2f || correctToNormal){
        rig.velocity = Vector3.ProjectOnPlane(rig.velocity, groundNormal);
      }
    }

    // Updated on every call, so each comparison is with the normal of the previous call.
    prevGroundNormal = groundNormal;
  }

  internal override void HandleCollision(Collision other){
    if(!onGround && other.gameObject.layer == LayerMask.NameToLayer("Surface")){
      // Only upward-facing Surface contacts (dot above 0.2) count as landing from the air; impact
      // is relative speed × 0.05 clamped to 1, then × 0.75, so speed 10 gives 0.375.
      if(Vector3.Dot(other.contacts[0].normal, Vector3.up) > 0.2f){
        Land(other.contacts[0].normal, Mathf.Clamp01(other.relativeVelocity.magnitude*0.05f) * 0.75f);
      }
    }
  }

  internal override void AnalyzeGround(){
    base.AnalyzeGround();
  }

  internal override void ApplySlip(){
    // Slip is skipped while hovering.
    if(!usingSpecial){
      base.ApplySlip();
    }
  }

  //SPECIAL

  void SpawnRings(){

    // At most one ring per spawnGap, and only when ground lies within 100 units below; the index
    // then wraps, so the 13th spawn reuses the first ring of the 12.
    if(Time.time - lastSpawn > spawnGap){
      RaycastHit hit;
      float dist = 100;
      if(Physics.Raycast(transform.position, -Vector3.up, out hit, 100, hoverMask)){
        dist = hit.distance;

        HoverRing ring = rings[ringIndex];
        ring.StartDescent(transform.position+Vector3.up*0.25f, dist, hit.normal);

        ringIndex = (ringIndex+1) % rings.Length;
        lastSpawn = Time.time;
      }
    }

  }

  internal override void AlignWithGround(){
    if(usingSpecial){
      RaycastHit hit;

      // Ground within hoverHeight resets hoverY to hoverHeight above the hit; no ground within 100
      // units of a point one unit up makes hoverY sink at hoverFallRate per second; otherwise
      // hoverY holds. The rig then moves toward hoverY at up to 10 units per second.
      if(Physics.Raycast(transform.position, -Vector3.up, out hit, hoverHeight, hoverMask)){
        hoverY = hit.point.y + hoverHeight;
      }else if(!Physics.Raycast(transform.position+Vector3.up, -Vector3.up, 100, hoverMask)){
        hoverY -= Time.deltaTime * hoverFallRate;
      }

      rig.position = Vector3.MoveTowards(rig.position, new Vector3(rig.position.x, hoverY, rig.position.z), Time.deltaTime*10);
    }
  }

  void ApplyAirDrag(){
    // Drag points against horizontal velocity only, but its size uses full speed including
    // vertical; outside hovering an extra downward acceleration is added.
    Vector3 dragDir = -Vector3.ProjectOnPlane(rig.velocity, Vector3.up).normalized;
    float force = rig.velocity.magnitude * airDrag * Time.deltaTime;

    rig.AddForce(force*dragDir, ForceMode.Acceleration);

    if(!usingSpecial){
      rig.AddForce(-Vector3.up*900*Time.deltaTime, ForceMode.Acceleration);
    }
  }

  void MoveRollers(){
    if(onGround && !usingSpecial){
      // Spin is distance moved since the last call times 60 degrees, signed by whether the move
      // follows body.forward: 0.05 units forward gives 3 degrees.
      float dist = (transform.position - lastPosition).magnitude*60;

      float sign = Mathf.Sign(Vector3.Dot(body.forward, transform.position - lastPosition));

      roller_L.Rotate(Vector3.right*dist*sign);

      roller_R.Rotate(Vector3.right*dist*sign);
    }

    // Updated even when the rollers don't spin, so there is no catch-up spin after landing or
    // hovering.
    lastPosition = transform.position;
  }

  void AdjustAudio(){
    if(onGround && !usingSpecial){
      // Front clicks grow with turning plus forward input, back clicks with turning plus backward
      // input; full forward adds 1 per call, giving a footstep every 10 calls.
      clickDist += (Mathf.Abs(hAxis) + Mathf.Clamp01(vAxis));
      if(clickDist - lastClick >= 10){
        footstepAudio.PlayRandomSound();
        lastClick = clickDist;
      }

      bClickDist += (Mathf.Abs(hAxis) + Mathf.Clamp01(-vAxis));
      if(bClickDist - bLastClick >= 10){
        backFootsteps.PlayRandomSound();
        bLastClick = bClickDist;
      }
    }

    if(usingSpecial){
      float pitch = specialAudio.audioSrc.pitch;

      // Pitch glides at 1 per second toward 1 when NoGroundForMiles is true, else toward 0.75.
      if(NoGroundForMiles()){
        specialAudio.audioSrc.pitch = Mathf.MoveTowards(pitch, 1, Time.deltaTime);
      }else{
        specialAudio.audioSrc.pitch = Mathf.MoveTowards(pitch, 0.75f, Time.deltaTime);
      }
    }
  }

  internal override void RunUpdate()
  {
    // Ground state is read first so the handlers, drag and hover alignment all use this update's
    // onGround.
    AnalyzeGround();
    ModeUpdate();
    if(!onGround){
      ApplyAirDrag();
    }

    AlignWithGround();

    MoveRollers();
    AdjustAudio();
  }
}
