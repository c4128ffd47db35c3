/*
 * Runs a physics-driven player character in Unity. Awake and Start find the camera and its canvas
 * overlays, the rigidbody, the Body child, the animator and the balance points. Each frame Update
 * either runs RunUpdate, which does ground analysis, or handles character-selection input, and it
 * skips both while a transition is active. Ground data averaged from the balance points feeds
 * slope correction, slip force and the force scaling in ApplyForces. Trigger callbacks track one
 * highlighted interactable, and a one-slot Inventory holds a carried pickup. Inherit hands the
 * camera, overlays, followers and held item over from another Player.
 */
using UnityEngine;

public class Player : MBehaviour
{
    #region Setup
    #region members
    internal delegate void ModeUpdater();
    /// <summary>
    /// SetFacing is invoked unguarded in DirectionInput, so it must be assigned first, for example
    /// to SetFacingFromAxis or SetFacingFromVelocity.
    /// </summary>
    internal delegate void FaceSetter();

    [HideInInspector]
    public PlayerCamera cam;
    public Rigidbody rig;

    /// <summary>
    /// Parent transform that picked-up items are attached to.
    /// </summary>
    internal Transform holdTransform;
    /// <summary>
    /// One-slot inventory created in Awake; its slot 0 is the carried item.
    /// </summary>
    internal Inventory holdSpot;
    /// <summary>
    /// Interactable currently highlighted, and the one AttemptInteract uses.
    /// </summary>
    internal Interactable triggerInteract;

    // States
    public bool throwOnDrop = true;
    /// <summary>
    /// While true, Update skips ground analysis and selection input, and SpecialInput ignores the
    /// Special button. DreamFadeIn only ever sets this to true.
    /// </summary>
    public bool inTransition = false;

    // Movement Values
    public float baseLineSlippage = 0f;
    /// <summary>
    /// Radius and offset handed to CharacterSelect when it is revealed around this player.
    /// </summary>
    public float selectRadius = 2f;
    public Vector3 selectionOffset = Vector3.up;

    public AudioPlayer footstepAudio;
    public AudioPlayer cycleAudio;
    public AudioPlayer specialAudio;
    public AudioPlayer landAudio;
    /// <summary>
    /// AudioPlayer on this same GameObject, fetched in Awake.
    /// </summary>
    internal AudioPlayer oneShots;

    /// <summary>
    /// Force multiplier used instead of the hill-climb factor while airborne.
    /// </summary>
    public float airControl = 0.25f;
    /// <summary>
    /// Extra force per unit of steepness; see ApplyForces.
    /// </summary>
    public float hillClimbStrength = 5f;
    public float slipSusceptible = 1f;
    /// <summary>
    /// Copied into every balance point's reach by ValidateBalancePoints.
    /// </summary>
    public float legReach = 1.5f;


    // Working Values
    internal float hAxis = 0; internal float vAxis = 0;
    /// <summary>
    /// Sign-only copies of the axes (-1, 0 or 1), used to aim thrown items.
    /// </summary>
    internal float p_hAxis = 0; internal float p_vAxis = 0;
    /// <summary>
    /// Captured from slipSusceptible in Initialize so the starting value is kept.
    /// </summary>
    internal float defaultSusceptible = 1;
    /// <summary>
    /// Drag read from the rigidbody in ValidateRigidbody.
    /// </summary>
    internal float defaultDrag = 0.25f;
    private TileCoords grabCoords;
    private Tile groundTile;
    /// <summary>
    /// Static, so it is shared by all Player instances. It keeps the last non-zero input direction
    /// after the stick is released.
    /// </summary>
    public static Vector3 lastInput = Vector2.zero;
    private Map map;

    public bool onGround = false;
    public bool usingSpecial = false;
    public float acceleration = 600f;
    /// <summary>
    /// Bit mask of the Surface and Placeable layers, used by every raycast here.
    /// </summary>
    internal int surfaceMask;
    public bool correctToNormal = true;

    internal Animator animator;

    /// <summary>
    /// Average of the balance-point normals, which is not renormalized.
    /// </summary>
    internal Vector3 groundNormal = Vector3.up;
    internal Vector3 prevGroundNormal = Vector3.up;
    /// <summary>
    /// Always -1 or 1 after a non-zero direction; a zero direction keeps the old value.
    /// </summary>
    internal int faceDir = 1;
    internal Vector3 velocity = Vector3.zero;
    internal Vector3 slip = Vector3.zero;
    internal Vector3 lastPosition = Vector3.zero;

    internal BalancePoint[] balancePoints;

    private CanvasEyes cEyes;
    private CanvasFade cFade;
    /// <summary>
    /// Whether no balance point touched ground on the previous analysis.
    /// </summary>
    private bool wasNoGround = false;
    private float groundReturnTime = 0f;
    /// <summary>
    /// Smallest dot between a balance-point normal and up; 1 means flat ground.
    /// </summary>
    private float steepestDot = 1f;

    public Transform body;
    internal ModeUpdater ModeUpdate;
    internal FaceSetter SetFacing;
    internal Vector3 defaultBodyPos = Vector3.zero;
    #endregion

    /// <summary>
    /// Camera validation comes first because it also fetches the eyes and fade overlays.
    /// DontDestroyOnLoad keeps the player across scene loads.
    /// </summary>
    private void Awake()
    {
        ValidateCamera();
        oneShots = GetComponent<AudioPlayer>();
        holdTransform = GEN.GetNestedChild(transform, "HoldTransform");
        holdSpot = ScriptableObject.CreateInstance<Inventory>();
        holdSpot.size = 1;
        ValidateMap();
        DontDestroyOnLoad(transform);
    }
    /// <summary>
    /// Returns any one active Player, or null if there is none.
    /// </summary>
    public static Player GetPlayer()
    {
        return GameObject.FindObjectOfType<Player>();
    }

    private void Start()
    {
        Starter();
        Initialize();
    }
    internal virtual void Starter()
    {
        // A child named Body is required, since the next line dereferences it.
        body = transform.FindChild("Body");
        defaultBodyPos = body.transform.localPosition;
        Transform spriteTr = body.FindChild("Sprite");
        if (spriteTr != null)
        {
            animator = spriteTr.GetComponent<Animator>();
            if (animator != null)
            {
                animator.Play("Idle");
            }
        }
        // One bit per layer index. For example, layers 8 and 9 give 256 | 512 = 768.
        surfaceMask = (1 << LayerMask.NameToLayer("Surface")) | (1 << LayerMask.NameToLayer("Placeable"));
    }
    public void ResetBodyPos()
    {
        body.transform.localPosition = defaultBodyPos;
    }
    public bool isHoldingSomething()
    {
        return holdSpot.hasItem();
    }

    /// <summary>
    /// p's held item is first removed from p without a throw, then interacted with and added here,
    /// so it is never in both inventories. The camera is retargeted and snapped so the view jumps
    /// to this player.
    /// </summary>
    internal virtual void Inherit(Player p)
    {
        cam = p.cam;
        cam.target = transform;
        cam.SnapToPosition();
        cFade = p.cFade;
        cEyes = p.cEyes;

        FollowQ fq = p.GetComponent<FollowQ>();
        if (fq != null)
        {
            FollowQ myFq = gameObject.GetComponent<FollowQ>();
            if (myFq == null)
            {
                myFq = gameObject.AddComponent<FollowQ>();
            }
            myFq.followers = fq.followers;
        }

        Pickup pu = p.GetHeldObject();
        if (pu != null)
        {
            p.PutDownPickUp(pu, false);
            pu.Interact(this);
            PickupObject(pu);
        }
    }

    public CanvasEyes StartFeelingSleepy()
    {
        cEyes.StartFeelingSleepy(this);
        return cEyes;
    }
    public CanvasEyes StopFeelingSleepy(bool setPlayerTransition = true)
    {
        cEyes.StopFeelingSleepy(setPlayerTransition);
        return cEyes;
    }
    /// <summary>
    /// Opening the fade closes any open character select and wakes all rigidbodies. A false
    /// transfer leaves inTransition unchanged rather than clearing it.
    /// </summary>
    public void DreamFadeIn(bool transfer, string roomName = "", string doorName = "", bool setPlayerTransition = true)
    {
        if (CharacterSelect.isShowing)
        {
            CharacterSelect.Close();
            Rigidbodies.WakeUpAll();
        }
        inTransition = transfer ? true : inTransition;

        cFade.isTransferring = transfer;
        cFade.setPlayerTransition = setPlayerTransition;
        cFade.roomName = roomName;
        cFade.doorName = doorName;
        cFade.FadeIn(this, 5f);
    }
    public void DreamFadeOut()
    {
        cFade.FadeOut(this, 4f);
    }
    public void StopFollowers(bool byCommand = false)
    {
        FollowQ fq = GetComponent<FollowQ>();
        if (fq != null)
        {
            fq.StopAll(byCommand);
        }
    }
    /// <summary>
    /// A Follower exception is spared. A null or non-Follower exception stops every follower.
    /// </summary>
    public void StopFollowersExcept(Interactable exception, bool byCommand = false)
    {
        if (exception != null && exception is Follower)
        {
            FollowQ fq = GetComponent<FollowQ>();
            if (fq != null)
            {
                fq.StopAllExcept(exception as Follower, byCommand);
            }
        }
        else
        {
            StopFollowers(byCommand);
        }
    }
    #endregion

    #region runtime functions
    /// <summary>
    /// Sum of absolute axes. For example, 0.7 + 0.7 = 1.4; DirectionInput clamps it to 1, giving a
    /// WalkInput of 0.5.
    /// </summary>
    internal float inputWeight { get { return Mathf.Abs(hAxis) + Mathf.Abs(vAxis); } }

    internal virtual void Initialize()
    {
        Physics.gravity = Vector3.up * -9.81f;
        defaultSusceptible = slipSusceptible;
        ValidateRigidbody();
        ValidateBalancePoints();
    }

    /// <summary>
    /// The first call reveals the selector around this player, and later calls step through it by
    /// dir.
    /// </summary>
    internal virtual void CycleCharacter(int dir)
    {
        if (!CharacterSelect.isShowing)
        {
            CharacterSelect.radius = selectRadius;
            CharacterSelect.RevealSelf(transform, selectionOffset);
            CharacterSelect.SetActive(this);
        }
        else
        {
            CharacterSelect.PickNext(dir);
        }
    }

    internal virtual void SelectionInput()
    {
        if (!usingSpecial)
        {
            if (Input.GetButtonDown("SelectCharacter"))
            {
                // Negated sign of the axis, so a positive axis gives -1. Mathf.Sign(0) is 1, so a
                // zero axis also gives -1.
                int dir = -(int)Mathf.Sign(Input.GetAxis("SelectCharacter"));
                CycleCharacter(dir);
                cycleAudio.PlaySoundSequentially(dir, 0.5f);
            }
            else if (CharacterSelect.isChoosing && Input.GetButtonDown("Special"))
            {
                CharacterSelect.ChooseCurrent(this);
                oneShots.PlaySound("cycle_select");
            }
        }
    }

    internal virtual void SpecialInput()
    {
        if (!inTransition)
        {
            if (Input.GetButtonDown("Special"))
            {
                StartSpecial();
            }
            else if (Input.GetButtonUp("Special"))
            {
                EndSpecial();
            }
        }
    }

    /// <summary>
    /// Assumes an item is held. It is marked invalid and dropped in place with no throw.
    /// </summary>
    public virtual void HeldItemTakenByTrigger()
    {
        Pickup item = holdSpot.GetItem(0);
        item.isValid = false;
        PutDownPickUp(item, false);
    }

    internal virtual void DirectionInput()
    {
        hAxis = Input.GetAxis("Horizontal");
        vAxis = Input.GetAxis("Vertical");
        if (hAxis != 0 || vAxis != 0)
        {
            lastInput = (Vector3.right * hAxis) + (Vector3.forward * vAxis);
        }
        // For example, hAxis 0.3 gives 1 and -0.3 gives -1.
        p_hAxis = hAxis == 0 ? 0 : Mathf.Sign(hAxis);
        p_vAxis = vAxis == 0 ? 0 : Mathf.Sign(vAxis);
        // update move animation
        animator.SetFloat("WalkInput", Mathf.Clamp01(inputWeight) * 0.5f);
        animator.SetFloat("Speed", rig.velocity.magnitude);

        SetFacing();
    }

    internal virtual void StartSpecial()
    {
        if (!usingSpecial)
        {
            usingSpecial = true;
        }
    }

    internal virtual void EndSpecial()
    {
        if (usingSpecial)
        {
            usingSpecial = false;
        }
    }

    /// <summary>
    /// Negated, so pushing right (hAxis &gt; 0) ends with faceDir -1.
    /// </summary>
    internal void SetFacingFromAxis()
    {
        int dir = hAxis == 0 ? 0 : (int)Mathf.Sign(hAxis);
        ScaleToFacing(-dir);
    }

    internal void SetFacingFromVelocity()
    {
        // Zero velocity normalizes to zero, so dir is 0 and facing stays as it is.
        float mag = transform.TransformDirection(rig.velocity).normalized.x;
        int dir = mag == 0 ? 0 : (int)Mathf.Sign(mag);
        ScaleToFacing(-dir);
    }

    internal void ScaleToFacing(int dir)
    {
        if (dir != 0)
        {
            faceDir = dir;
        }
        // The x scale eases toward faceDir at 5 × deltaTime per frame, so a flip passes through
        // zero width, while y and z stay 1. At 60 fps going from 1 toward -1, one frame gives
        // about 1 - 2 × 0.083 = 0.83.
        body.transform.localScale = (Mathf.Lerp(body.transform.localScale.x, faceDir, Time.deltaTime * 5f) * Vector3.right) + Vector3.up + Vector3.forward;
    }

    internal virtual void AlignWithGround()
    {
        Vector3 upness = MyMath.multiplyVectors(groundNormal, Vector3.up + Vector3.right);
        // Turn rate in radians per second grows with speed. For example, 4 m/s gives 3.
        float speed = rig.velocity.magnitude * 0.5f + 1;

        body.transform.up = Vector3.RotateTowards(body.transform.up, upness, speed * Time.deltaTime, speed * Time.deltaTime);
    }

    /// <summary>
    /// Applies input forces only while airborne. Holding Special there adds 400 × deltaTime of
    /// downward acceleration per call.
    /// </summary>
    internal virtual void ApplyForcesXSpeed()
    {
        if (!onGround)
        {
            ApplyForces();
            if (usingSpecial)
            {
                rig.AddForce(-Vector3.up * 400f * Time.deltaTime, ForceMode.Acceleration);
            }
        }
    }

    internal virtual void ApplyForces()
    {
        // For example, steepestDot 0.8 with strength 5 gives 1 + 0.2 × 5 = 2; flat ground gives 1.
        float hillClimb = 1f + (1f - Mathf.Clamp01(steepestDot)) * hillClimbStrength;
        float multiplier = onGround ? hillClimb : airControl;
        multiplier *= Time.deltaTime;
        float baseMultiplier = multiplier;

        // Horizontal Force
        Vector3 hForce = Vector3.ProjectOnPlane(transform.right, groundNormal);
        // Probe length grows with the input. For example, hAxis 1, acceleration 600 and a
        // multiplier of 1/60 give 0.5 m.
        float castDistance = Mathf.Abs(hAxis * acceleration * multiplier * 0.05f);
        // With a zero axis, Mathf.Sign still gives 1, but the probe length and force are then
        // zero.
        multiplier = AdjustMultiplierAgainstWall(hForce * Mathf.Sign(hAxis), baseMultiplier, castDistance);
        rig.AddForce(hForce * hAxis * acceleration * multiplier, ForceMode.Acceleration);

        // Vertical Force
        Vector3 yForce = Vector3.ProjectOnPlane(transform.forward, groundNormal);
        // Probes from baseMultiplier too, so a wall on the side does not shorten the forward probe.
        castDistance = Mathf.Abs(vAxis * acceleration * baseMultiplier * 0.05f);
        multiplier = AdjustMultiplierAgainstWall(yForce * Mathf.Sign(vAxis), baseMultiplier, castDistance);
        rig.AddForce(yForce * vAxis * acceleration * multiplier, ForceMode.Acceleration);
    }

    // reduces the force multiplier when a surface is close in the given direction
    internal float AdjustMultiplierAgainstWall(Vector3 dir, float baseMultiplier, float castDistance)
    {
        float multiplier = baseMultiplier;
        RaycastHit hit;
        if (Physics.Raycast(transform.position + Vector3.up * 0.5f, dir, out hit, castDistance, surfaceMask))
        {
            // Any hit cuts force to at most a tenth. For example, a hit at 0.25 m on a 0.5 m probe
            // leaves 0.5 × 0.1 = 0.05 of the base.
            multiplier *= Mathf.Clamp01(hit.distance / castDistance) * 0.1f;
        }
        return multiplier;
    }

    public void SetVelocity(Vector3 velocity)
    {
        rig.velocity = velocity;
    }

    /// <summary>
    /// Runs only while onGround is true; once it turns false, only Land sets it again. Normals are
    /// averaged without renormalizing. For example, up and (0.6, 0.8, 0) give (0.3, 0.9, 0).
    /// </summary>
    internal virtual void AnalyzeGround()
    {
        if (onGround)
        {
            bool gotGround = false;
            groundNormal = Vector3.zero;
            slip = Vector3.zero;
            steepestDot = 1f;
            foreach (BalancePoint bp in balancePoints)
            {
                bp.AnalyzeGround(surfaceMask);
                gotGround = bp.hasGround ? true : gotGround;

                groundNormal += bp.groundNormal;
                float dot = Vector3.Dot(bp.groundNormal, Vector3.up);
                steepestDot = dot < steepestDot ? dot : steepestDot;
                slip += bp.slip;
            }
            groundNormal /= balancePoints.Length;
            slip /= balancePoints.Length;
            // Opposing or empty normals can cancel to zero, so up is used instead.
            if (groundNormal == Vector3.zero) { groundNormal = Vector3.up; }
            AdjustToNormalChanges();
            ApplySlip();

            if (wasNoGround && gotGround)
            {
                // Marks the moment ground was regained after a frame without it.
                groundReturnTime = Time.time;
                wasNoGround = false;
            }
            wasNoGround = !gotGround;
            if (!onGround && gotGround)
            {
                onGround = Time.time - groundReturnTime > 0.5f;
            }
            // A single analysis with no balance point touching ground drops onGround.
            onGround = !gotGround ? false : onGround;
        }
    }

    /// <summary>
    /// Projects velocity onto the slope only when the normal has changed. A dot with up above 0.2
    /// means within about 78 degrees of vertical. prevGroundNormal is updated even when no
    /// correction is made.
    /// </summary>
    internal virtual void AdjustToNormalChanges()
    {
        if (groundNormal != prevGroundNormal && onGround)
        {

            // correct velocity to slope normal
            bool isWalkableSlope = Vector3.Dot(groundNormal, Vector3.up) > 0.2f;
            if (isWalkableSlope && correctToNormal)
            {
                rig.velocity = Vector3.ProjectOnPlane(rig.velocity, groundNormal);
            }
            prevGroundNormal = groundNormal;
        }
    }

    internal virtual void ApplySlip()
    {
        // Slip is projected onto the ground plane so it only pushes along the surface. It uses the
        // default force mode, so it is mass-dependent.
        rig.AddForce(Vector3.ProjectOnPlane(slip * slipSusceptible, groundNormal) * 20f * Time.deltaTime);
    }

	/// <summary>
	/// Both normals are set to landNormal, so the next AdjustToNormalChanges corrects velocity only
	/// if the new average differs from it.
	/// </summary>
	internal virtual void Land(Vector3 landNormal, float audioVolume = 1f) {
        onGround = true;
		groundNormal 			= landNormal;
		prevGroundNormal 		= landNormal;

		if (landAudio != null){
			landAudio.PlayRandomSound(audioVolume);}
	}

    internal virtual void HandleCollision(Collision other)
    {

    }

    /// <summary>
    /// Ignores the NoPlayerCollide layer and invalid interactables. A new interactable takes the
    /// highlight when its priority is at least the current one's, so ties go to the newest.
    /// </summary>
    internal virtual void HandleTriggerEnter(Collider other)
    {
        Interactable inter = GEN.GetComponentInParentOrChild<Interactable>(other.transform);
        if (other.gameObject.layer != LayerMask.NameToLayer("NoPlayerCollide") &&
            inter != null && inter.isValid)
        {
            // record these
            if (triggerInteract != null && triggerInteract.priority <= inter.priority)
            {
                triggerInteract.StopHighlight();
                triggerInteract = inter;
                triggerInteract.StartHighlight();
            }
            else if (triggerInteract == null)
            {
                triggerInteract = inter;
                triggerInteract.StartHighlight();
            }
        }
    }

    /// <summary>
    /// Re-evaluated every physics step while the hands are empty. If the stay collider belongs to
    /// the current interactable, the equal priority restarts its highlight each step. While holding
    /// an item, nothing new is highlighted.
    /// </summary>
    internal virtual void HandleTriggerStay(Collider other)
    {
        if (!holdSpot.hasItem())
        {
            HandleTriggerEnter(other);
        }
    }

    /// <summary>
    /// Clears the highlight only when the collider being left belongs to the current interactable.
    /// </summary>
    internal virtual void HandleTriggerExit(Collider other)
    {
        Interactable inter = GEN.GetComponentInParentOrChild<Interactable>(other.transform);

        if (triggerInteract == inter && triggerInteract != null)
        {
            triggerInteract.StopHighlight();
            triggerInteract = null;
        }
    }

    internal virtual void RunUpdate()
    {
        AnalyzeGround();
    }
    #endregion

    #region Validators and ValidatorSupport
    /// <summary>
    /// The freeze and gravity settings apply only to a newly added rigidbody; an existing one keeps
    /// its own settings.
    /// </summary>
    private void ValidateRigidbody()
    {
        rig = transform.GetComponent<Rigidbody>();
        if (rig == null)
        {
            rig = gameObject.AddComponent<Rigidbody>();
            rig.freezeRotation = true;
            rig.useGravity = true;
            rig.isKinematic = false;
        }
        defaultDrag = rig.drag;
    }
    private void ValidateBalancePoints()
    {
        // A child named BalancePoints is required.
        Transform balanceHolder = transform.FindChild("BalancePoints");
        balancePoints = balanceHolder.GetComponentsInChildren<BalancePoint>();
        foreach (BalancePoint bp in balancePoints)
        {
            bp.reach = legReach;
            bp.baseLineSlippage = baseLineSlippage;
        }
    }
    internal void SetBPReach(float reach)
    {
        foreach (BalancePoint bp in balancePoints)
        {
            bp.reach = reach;
        }
    }
    private void ValidateMap()
    {
        map = Map.GetMap();
        if (map != null)
        {
            grabCoords = map.SnapToTileCoords(transform.position, true);
        }
    }
    /// <summary>
    /// Prefers a camera already targeting this transform, and otherwise claims the first camera
    /// with no target. If neither is found, the existing overlays are kept.
    /// </summary>
    private void ValidateCamera()
    {
        if (cam == null)
        {
            PlayerCamera[] cams = GameObject.FindObjectsOfType<PlayerCamera>();
            foreach (PlayerCamera c in cams)
            {
                if (c.target == transform)
                {
                    cam = c;
                    break;
                }
            }
            if (cam == null)
            {
                foreach (PlayerCamera c in cams)
                {
                    if (c.target == null)
                    {
                        c.target = transform;
                        cam = c;
                        break;
                    }
                }
            }
        }
        if (cam != null)
        {
            cam.SnapToPosition(transform);
            ValidateCanvas();
        }
    }
    private void ValidateCanvas()
    {
        if (cam != null)
        {
            cEyes = cam.transform.GetComponent<CanvasEyes>();
            cFade = cam.transform.GetComponent<CanvasFade>();
        }
    }

    public virtual void HasBeenTransferred(bool wakeUp = false)
    {
        ValidateMap();
        ValidateCamera();
        // On wake-up the eyes snap closed and then open through StopFeelingSleepy. Otherwise they
        // snap straight open.
        if (wakeUp)
        {
            cEyes.SnapClosed();
            StopFeelingSleepy(true);
        }
        else
        {
            cEyes.SnapAwake();
        }
        rig.isKinematic = false;
        rig.useGravity = true;
        StopFollowers();

        DreamFadeOut();
    }
    internal void SnapToGround()
    {
        // Casts down from the current position for up to 100 units, so ground above the origin is
        // not found.
        Ray r = new Ray(transform.position, -Vector3.up);
        RaycastHit hit;
        if (Physics.Raycast(r, out hit, 100f, surfaceMask))
        {
            transform.position = hit.point;
        }
    }
    public void ForceLastPositionUpdate()
    {
        lastPosition = transform.position;
    }
    #endregion

    #region Trigger
    /// <summary>
    /// Returns whether there was a highlighted interactable to use.
    /// </summary>
    internal bool AttemptInteract()
    {
        if (triggerInteract != null)
        {
            triggerInteract.Interact(this);
            return true;
        }
        return false;
    }

    public virtual void PickupObject(Pickup pu)
    {
        // The pickup is reparented only when the inventory accepts it.
        if (holdSpot.AddItem(pu))
        {
            pu.transform.parent = holdTransform;
            pu.WasPickedUp();
        }
    }
    public Pickup GetHeldObject()
    {
        if (holdSpot.hasItem())
        {
            return holdSpot.GetItem(0);
        }
        return null;
    }
    public virtual bool PutDownPickUp(Pickup item, bool throwIt = true)
    {
        holdSpot.RemoveItem(item);
        if (throwIt)
        {
            // Throw aim is the input signs plus half the horizontal velocity, with a y of 1. For
            // example, p_hAxis 1 and a velocity x of 4 give an x of 3.
            item.PutDown(new Vector3(p_hAxis + rig.velocity.x * 0.5f, 1f, p_vAxis + rig.velocity.z * 0.5f));
        }
        else
        {
            item.PutDown(Vector3.zero);
        }
        return false;
    }

    private void OnTriggerEnter(Collider other)
    {
        HandleTriggerEnter(other);
    }

    private void OnTriggerStay(Collider other)
    {
        HandleTriggerStay(other);
    }

    private void OnTriggerExit(Collider other)
    {
        HandleTriggerExit(other);
    }
    private void OnCollisionEnter(Collision other)
    {
        HandleCollision(other);
    }
    #endregion

    internal bool NoGroundForMiles()
    {
        // Casts from 3 units above down 500 units; true means no surface lies below.
        return !Physics.Raycast(transform.position + Vector3.up * 3f, -Vector3.up, 500f, surfaceMask);
    }
    void Update()
    {
        if (!inTransition)
        {
            if (!CharacterSelect.isChoosing)
            {
                RunUpdate();
            }
            else
            {
                SelectionInput();
            }
        }
        // Runs even during transitions and character selection.
        if (NoGroundForMiles())
        {
            StopFollowers();
        }
    }

    public virtual void DestroySelf()
    {
        Destroy(gameObject);
    }

    void OnDrawGizmos()
    {
    }
}
