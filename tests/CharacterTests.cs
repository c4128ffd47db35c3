/*
 * Drives each playable character through its own controls on a 100 by 100 floor. The tests cover
 * falling and landing under a drop shadow and walking with the camera following. They also cover
 * each character's Special: the kid's eye pickup, the duck's slide and jump, the old fella's
 * carry, Rollie's hover, the lantern toggle, and the house door with its dream trip to another
 * scene. Characters are spawned as a scene start does it, through a PlayerSpawner that also places
 * the camera 4 up and 12 back. The last tests check contact rules: a wall ahead trims only the
 * push toward it, slippery tiles slide the body downhill, and side contact is not landing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CharacterTests : GameTest
{
	/// <summary>
	/// Kept so that a test can move the floor or add a Tile to it.
	/// </summary>
	readonly BoxCollider ground;

	public CharacterTests()
	{
		ground = Surface(new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
	}

	/// <summary>As a scene start does it: a spawner with the prefab and the camera prefab.</summary>
	static T Spawn<T>(string prefab, Vector3 at) where T : Player
	{
		// The cast expects the spawned player to be a T; a prefab of another type makes it throw
		// InvalidCastException.
		PlayerSpawner spawner = Spawner(prefab, at);
		spawner.cameraOffset = new Vector3(0, 4, -12);
		spawner.Spawn();
		return (T)Player.GetPlayer();
	}

	/// <summary>A pickup whose reach trigger the player stands in.</summary>
	static Pickup Item(Vector3 at)
	{
		Pickup pu = Make<Pickup>(at, "Item");
		BoxCollider reach = pu.gameObject.AddComponent<BoxCollider>();
		reach.isTrigger = true;
		// Three units on each side, so a player at the origin stands inside the reach while the
		// item sits 1 unit away.
		reach.size = Vector3.one * 3;
		return pu;
	}

	[Theory]
	[InlineData("KidPrefab")]
	[InlineData("DuckPrefab")]
	[InlineData("OldFellaPrefab")]
	[InlineData("LanternaPrefab")]
	public void DroppedCharacterLandsWalksFacesAndIsFollowed(string prefab)
	{
		Player p = Spawn<Player>(prefab, new Vector3(0, 2, 0));
		Transform shadow = p.transform.Find("Shadow");
		Frames(1);
		// One frame after spawning at height 2, the shadow already lies 0.02 above the floor top
		// at 0, so it is placed on the ground and not carried with the airborne body.
		Assert.Equal(0.02f, shadow.position.y, 3);
		Assert.False(p.onGround);
		Frames(90);
		Assert.True(p.onGround);
		Assert.True(shadow.localScale == shadow.GetComponent<DropShadow>().defaultScale);

		// The camera height expected below is this minimum plus the spawner's 4 up, 1 + 4 = 5.
		p.cam.minimumY = 1;
		Input.SetAxis("Horizontal", 1);
		Frames(60);
		Vector3 v = p.rig.velocity;
		// Walking right must move the player past 1.5 and build speed past 2.5, and the z check
		// shows that one axis of input causes no drift on the other.
		Assert.True(p.transform.position.x > 1.5f && v.x > 2.5f, prefab + " at " + p.transform.position);
		Assert.Equal(0f, p.transform.position.z, 3);
		// Facing is read from where the body's local right points: world −x while walking right
		// and +x after turning left, with up staying near vertical both ways.
		Assert.True(p.body.TransformVector(Vector3.right).x < 0, prefab + " faces " + p.body.TransformVector(Vector3.right));
		Assert.True(p.body.up.y > 0.9f, prefab + " up " + p.body.up);
		Assert.InRange(p.cam.transform.position.x, p.transform.position.x - 0.5f, p.transform.position.x);
		Assert.Equal(1f + 4f, p.cam.transform.position.y, 2);
		Assert.True(new Vector3(p.transform.position.x, 0.02f, 0) == shadow.position);

		Input.SetAxis("Horizontal", 0);
		Frames(30);
		// Releasing the axis must take the speed below half within 30 frames, so characters brake
		// rather than coast.
		Assert.True(p.rig.velocity.x < v.x * 0.5f);

		Input.SetAxis("Horizontal", -1);
		Frames(100);
		Assert.True(p.body.TransformVector(Vector3.right).x > 0, prefab + " faces " + p.body.TransformVector(Vector3.right));
		Assert.True(p.body.up.y > 0.9f, prefab + " up " + p.body.up);
	}

	[Fact]
	public void RollieTurnsOnHorizontalAndDrivesOnVertical()
	{
		Rollie r = Spawn<Rollie>("SpheroidPrefab", new Vector3(0, 2, 0));
		Frames(40);
		Assert.True(r.onGround);
		Input.SetAxis("Horizontal", 1);
		Frames(30);
		// Horizontal turns Rollie on the spot, to a yaw of 90 with almost no velocity; only
		// Vertical then drives it along its new facing, which here is +x.
		Assert.Equal(90f, r.transform.eulerAngles.y, 0);
		Assert.True(r.rig.velocity.magnitude < 0.01f);
		Input.SetAxis("Horizontal", 0);
		Input.SetAxis("Vertical", 1);
		Frames(60);
		Assert.True(r.transform.position.x > 1.5f && Mathf.Abs(r.transform.position.z) < 0.01f, "at " + r.transform.position);
	}

	[Fact]
	public void KidPicksUpWithTheEyeShownDropsOnTheNextPressThenWavesAndGlitches()
	{
		Kid kid = Spawn<Kid>("KidPrefab", Vector3.zero);
		Pickup item = Item(new Vector3(1, 0.5f, 0));
		Transform eye = kid.transform.Find("Eye/EyeSprite");
		Frames(5);
		Press("Special");
		Frames(30);
		Assert.Same(item, kid.GetHeldObject());
		Assert.True(kid.usingSpecial);
		// The eye sprite counts as shown when its x scale is above 0.5 while holding, and it must
		// be back at 0 after the drop.
		Assert.True(eye.localScale.x > 0.5f);
		Assert.True(kid.transform.Find("HoldTransform").position == item.transform.position);

		Press("Special");
		Frames(30);
		Assert.Null(kid.GetHeldObject());
		Assert.False(kid.usingSpecial);
		Assert.NotSame(kid.transform.Find("HoldTransform"), item.transform.parent);
		Assert.Equal(0f, eye.localScale.x, 3);

		Animator anim = kid.GetComponentInChildren<Animator>();
		// After 600 idle frames the kid is waving and in the Glitch state, while its wave audio is
		// at volume 0.
		Frames(60 * 10);
		Assert.True(anim.GetBool("Waving"));
		Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("Glitch"));
		Assert.Equal(0f, kid.waveAudio.volume);
	}

	[Fact]
	public void DuckSlidesWithoutDragAndJumpsWithAQuackOnRelease()
	{
		Duck duck = Spawn<Duck>("DuckPrefab", Vector3.zero);
		Frames(5);
		Input.SetAxis("Horizontal", 1);
		Frames(30);
		Input.SetAxis("Horizontal", 0);
		Input.SetButton("Special", true);
		Frames(2);
		// The speed is read after Special has been held for 2 frames; drag 0 must keep it
		// unchanged over the next 60.
		float speed = duck.rig.velocity.x;
		Assert.Equal(0f, duck.rig.drag);
		// While sliding, slipSusceptible takes the value of specialSusceptible.
		Assert.Equal(duck.specialSusceptible, duck.slipSusceptible);
		Frames(60);
		Assert.Equal(speed, duck.rig.velocity.x, 3);

		Input.SetButton("Special", false);
		// Releasing Special starts the jump. Within 4 frames the duck is off the ground above 0.3,
		// its body is stretched past 1.2, the quack is playing and drag is back at 2.
		Frames(4);
		Assert.False(duck.onGround);
		Assert.True(duck.transform.position.y > 0.3f);
		Assert.True(duck.body.localScale.y > 1.2f);
		Assert.True(duck.quackAudio.audioSrc.isPlaying);
		Assert.Equal(2f, duck.rig.drag);
		// Waits up to 120 frames for the landing, then 4 more for the squash, which must be lower
		// than 0.9 and wider than 1.1.
		for (int i = 0; i < 120 && !duck.onGround; i++) Frames(1);
		Frames(4);
		Assert.True(duck.onGround);
		Assert.True(duck.transform.localScale.y < 0.9f && duck.transform.localScale.x > 1.1f, "squash " + duck.transform.localScale);
	}

	[Fact]
	public void AFastFallingDuckKeepsItsSidewaysDrift()
	{
		Duck duck = Spawn<Duck>("DuckPrefab", Vector3.up * 30);
		Frames(2);
		// Drifting 0.5 sideways while falling at 20, the duck must keep x speed between 0.4 and
		// 0.5 after 2 frames, so fall handling may slow the drift but not cancel it.
		duck.rig.velocity = new Vector3(0.5f, -20, 0);
		Frames(2);
		Assert.InRange(duck.rig.velocity.x, 0.4f, 0.5f);
	}

	[Fact]
	public void OldFellaPicksUpPutsDownBobsAsHeWalksAndOnlyFailsOnSelect()
	{
		OldFella old = Spawn<OldFella>("OldFellaPrefab", Vector3.zero);
		Pickup item = Item(new Vector3(1, 0.5f, 0));
		Animator anim = old.GetComponentInChildren<Animator>();
		Frames(5);
		Press("Special");
		// No frames run between each press and its checks, so the pickup and the put-down must
		// take effect within the press.
		Assert.Same(item, old.GetHeldObject());
		Assert.True(old.usingSpecial && anim.GetBool("holdingSomething"));
		Press("Special");
		Assert.Null(old.GetHeldObject());
		Assert.False(old.usingSpecial || anim.GetBool("holdingSomething"));
		Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("PutDown"));

		Input.SetAxis("Horizontal", 1);
		Frames(30);
		// Walking lowers the head below a local y of 0.55 and tilts the left foot past 5 degrees.
		Assert.True(old.transform.Find("LeftFoot/RightFoot/Body/Head").localPosition.y < 0.55f);
		Assert.True(old.transform.Find("LeftFoot").localEulerAngles.z > 5f);

		// The old fella cannot open the select ring: the fail sound plays and the ring stays
		// hidden.
		Press("SelectCharacter", 1);
		Assert.True(old.failAudio.isPlaying);
		Assert.False(CharacterSelect.isShowing);
	}

	[Fact]
	public void RollieHoversDroppingRingsThenLowersWithGravity()
	{
		Rollie r = Spawn<Rollie>("SpheroidPrefab", Vector3.zero);
		Frames(5);
		Input.SetButton("Special", true);
		Frames(30);
		// Holding Special lifts Rollie to height 1 with gravity off. Letting go turns gravity back
		// on, and Rollie settles at 0 with its body pivot at rest. After 30 more frames every
		// hover ring sprite is off.
		Assert.Equal(1f, r.transform.position.y, 3);
		Assert.False(r.rig.useGravity);
		Assert.True(r.usingSpecial);
		Assert.Contains(Object.FindObjectsOfType<HoverRing>(), h => h.GetComponent<SpriteRenderer>().enabled);

		Input.SetButton("Special", false);
		Frames(60);
		Assert.True(r.rig.useGravity);
		Assert.Equal(0f, r.transform.position.y, 3);
		Assert.Equal(0f, r.transform.Find("Body/BodyPivot").localPosition.y, 3);
		Frames(30);
		Assert.DoesNotContain(Object.FindObjectsOfType<HoverRing>(), h => h.GetComponent<SpriteRenderer>().enabled);
	}

	[Fact]
	public void LanternaStartsLitAndTogglesItsLantern()
	{
		Lanterna l = Spawn<Lanterna>("LanternaPrefab", Vector3.zero);
		Transform rep = l.transform.Find("Body/BodyRoot/LanternBody/LanternGlass/RepelTransform/Repellant");
		Behaviour[] parts = { rep.GetComponent<Light>(), (Behaviour)rep.GetComponent("Halo"), rep.GetComponent<Repellant>() };
		Renderer[] renders = { rep.GetComponentInChildren<MeshRenderer>(), l.transform.Find("Body/BodyRoot/LanternBody/LanternGlass/Flame").GetComponent<MeshRenderer>() };
		Frames(30);
		Assert.True(l.usingSpecial);
		Assert.True(rep.parent.localScale == Vector3.one);

		Press("Special");
		Assert.False(l.usingSpecial);
		Assert.All(parts, b => Assert.True(b.enabled));
		Frames(30);
		Assert.All(parts, b => Assert.False(b.enabled));
		Assert.All(renders, b => Assert.False(b.enabled));
		Assert.True(rep.parent.localScale == Vector3.zero);

		Press("Special");
		Frames(10);
		Assert.All(parts, b => Assert.True(b.enabled));
		Assert.All(renders, b => Assert.True(b.enabled));
		Assert.True(rep.parent.localScale == Vector3.one);
	}

	[Fact]
	public void HouseOpensItsDoorAndDreamFadesToTheCabinReturnPointThenComesBack()
	{
		// This registered scene is the one the dream loads: a floor, an initializer, a spawner and
		// a Door named ReturnPoint at x = −4, where the house must arrive.
		SceneManager.Register("cabin", () =>
		{
			Surface(new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
			Make<SceneInitializer>(Vector3.zero);
			Make<PlayerSpawner>(Vector3.up).cameraOffset = new Vector3(0, 4, -12);
			Make<Door>(new Vector3(-4, 1.5f, 0), "ReturnPoint");
		});
		Cabin house = Spawn<Cabin>("HousePrefab", new Vector3(5, 0, 0));
		house.transform.rotation = Quaternion.Euler(0, 90, 0);
		Transform door = house.transform.Find("Body/Door"), vortex = house.transform.Find("Body/Vortex");
		Vector3 home = vortex.localPosition;
		MeshRenderer swirl = vortex.GetComponentInChildren<MeshRenderer>();
		Frames(5);
		Assert.False(swirl.enabled);
		// The first press opens the door to 135 degrees and shows the vortex, the second closes it
		// and returns the vortex home, and the third starts the trip to the cabin scene.
		Press("Special");
		Frames(20);
		Assert.Equal(135f, door.localEulerAngles.y, 1);
		Assert.True(swirl.enabled);
		Assert.True(vortex.position.z < 0f && !house.inTransition);

		Press("Special");
		Frames(30);
		Assert.True(vortex.localPosition == home);
		Assert.False(swirl.enabled);
		Assert.Equal(0f, door.localEulerAngles.y, 1);

		Press("Special");
		Frames(100);
		Assert.Equal("cabin", SceneManager.GetActiveScene().name);
		// The same house object survives the scene change, is placed at the ReturnPoint's x, and
		// ends with no transition or special running.
		Assert.Same(house, Player.GetPlayer());
		Assert.Equal(-4f, house.transform.position.x, 3);
		Assert.False(house.inTransition || house.usingSpecial);
		Assert.True(vortex.localPosition == home);
		Assert.False(swirl.enabled);
	}

	[Fact]
	public void ASurfaceJustAheadCutsThePushTowardItOnly()
	{
		Kid kid = Spawn<Kid>("KidPrefab", Vector3.zero);
		// The wall face is at 0.95 − 0.5 = 0.45, just right of the kid. After 2 frames of pushing
		// right and forward, x speed stays near 0.01 while z speed is 0.15 to 0.17, so only the
		// push toward the wall is cut.
		Surface(new Vector3(0.95f, 1, 0), new Vector3(1, 2, 10));
		Frames(5);
		Input.SetAxis("Horizontal", 1);
		Input.SetAxis("Vertical", 1);
		Frames(2);
		Assert.InRange(kid.rig.velocity.x, 0.005f, 0.02f);
		Assert.InRange(kid.rig.velocity.z, 0.15f, 0.17f);
	}

	[Fact]
	public void ATilesSlipFactorSlidesTheBodyTowardLowerGround()
	{
		// The main floor now spans x from −100 to 0 with its top at 0. A lower floor spans 0 to
		// 100 with its top at −0.3, so the kid at x = 0 stands on the step between them.
		ground.transform.position = new Vector3(-50, -0.5f, 0);
		BoxCollider low = Surface(new Vector3(50, -0.8f, 0), new Vector3(100, 1, 100));
		Kid kid = Spawn<Kid>("KidPrefab", Vector3.zero);
		Frames(30);
		Assert.Equal(0f, kid.transform.position.x, 3);

		// Without tiles the kid stays at x = 0; a slipFactor of 100 on both floors slides it past
		// 0.2 toward the lower +x side, with no z drift.
		ground.gameObject.AddComponent<Tile>().slipFactor = 100;
		low.gameObject.AddComponent<Tile>().slipFactor = 100;
		Frames(30);
		Assert.True(kid.transform.position.x > 0.2f, "at " + kid.transform.position);
		Assert.Equal(0f, kid.transform.position.z, 3);
	}

	[Fact]
	public void TouchingAWallDoesNotLandOnlyGroundBelowDoes()
	{
		Kid kid = Spawn<Kid>("KidPrefab", new Vector3(0, 3, 0));
		// The wall face is at 0.85 − 0.5 = 0.35. The kid falling from 3 is held at x = −0.05, and
		// after 20 frames it is still above 1 and not grounded; only reaching the floor later
		// grounds it.
		Surface(new Vector3(0.85f, 5, 0), new Vector3(1, 10, 10));
		Frames(20);
		Assert.Equal(-0.05f, kid.transform.position.x, 3);
		Assert.True(kid.transform.position.y > 1f);
		Assert.False(kid.onGround);
		Frames(90);
		Assert.True(kid.onGround);
	}
}
