/*
 * Drives the carrying of pickups by a spawned player: targeting by reach, picking up with the
 * Special button, holding at the hold point, dropping, throwing, and each pickup kind's own
 * changes of layer, tag and body while held. Every test stands on a 60 by 60 Surface slab made in
 * the constructor; MakePickup builds a pickup with its body, colliders, sprite and outline, and
 * Outline reads back how strongly it is highlighted. Velocities are checked one frame after
 * release, so they include one frame of gravity.
 */
using UnityEngine;
using Xunit;

public class CarryTests : GameTest
{
	/// <summary>
	/// One frame of gravity at 60 frames a second: the fall in vertical speed a released body has
	/// after a single frame.
	/// </summary>
	const float Gravity = 9.81f / 60;

	public CarryTests()
	{
		// A slab 1 thick centered at -0.5, so its top is at y 0.
		Surface(new Vector3(0, -0.5f, 0), new Vector3(60, 1, 60));
	}

	/// <summary>The camera and the player as a scene's PlayerSpawner makes them.</summary>
	internal static Player Spawn(string prefab, Vector3 at)
	{
		Spawner(prefab, at).Spawn();
		return Player.GetPlayer();
	}

	/// <summary>A pickup as a scene holds it: body, solid box, reach trigger, HELLO sprite and outline.</summary>
	internal static T MakePickup<T>(Vector3 at, int priority = 0) where T : Pickup
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.position = at;
		// A log hovers in place until picked up.
		go.AddComponent<Rigidbody>().isKinematic = typeof(T) == typeof(Log);
		go.AddComponent<Animator>();
		BoxCollider solid = Child(go, "Collider").AddComponent<BoxCollider>();
		BoxCollider reach = Child(go, "Reach").AddComponent<BoxCollider>();
		reach.isTrigger = true;
		// A 3-unit trigger cube around the pickup is the reach inside which a player can target
		// it.
		reach.size = Vector3.one * 3;
		Child(go, "HELLO").AddComponent<SpriteRenderer>();
		MeshRenderer outline = Child(go, "Highlight").AddComponent<MeshRenderer>();
		outline.sharedMaterial = new Material();
		outline.sharedMaterial.SetColor("_OutlineColor", new Color(1, 1, 1, 0.8f));
		// The component is added last, so its Awake, run at once by AddComponent, finds the body
		// and children already there.
		T pu = go.AddComponent<T>();
		pu.myCollider = solid;
		pu.priority = priority;
		return pu;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static float Outline(Pickup pu)
	{
		// Reads the outline color's alpha from the renderer's own material instance.
		return pu.transform.FindChild("Highlight").GetComponent<MeshRenderer>().material.GetColor("_OutlineColor").a;
	}

	[Fact]
	public void KidPicksUpCarriesDropsAndThrows()
	{
		Player kid = Spawn("KidPrefab", Vector3.zero);
		Transform hold = kid.transform.Find("HoldTransform");
		Skeleton bone = MakePickup<Skeleton>(new Vector3(1, 0.5f, 0));
		Rigidbody rig = bone.GetComponent<Rigidbody>();
		Frames(40);
		// Standing next to the bone for 40 frames makes it the target, shown by the full 0.8
		// outline.
		Assert.Equal(0.8f, Outline(bone), 3);

		Press("Special");
		Frames(30);
		Assert.Same(bone, kid.GetHeldObject());
		Assert.Same(hold, bone.transform.parent);
		Assert.Equal(hold.position, bone.transform.position);
		Assert.Equal(0f, Outline(bone));

		kid.throwOnDrop = false;
		Press("Special");
		Assert.Null(kid.GetHeldObject());
		Assert.Equal("Destroyer", bone.transform.parent.name);
		// Dropped without a throw it leaves with no speed of its own, just one frame of gravity.
		Assert.Equal(new Vector3(0, -Gravity, 0), rig.velocity);

		kid.throwOnDrop = true;
		Frames(40);
		Press("Special");
		Assert.Same(bone, kid.GetHeldObject());
		Input.SetAxis("Horizontal", 1);
		Frames(30);
		Input.SetButton("Special", true);
		Frames(1);
		float speed = kid.rig.velocity.x;
		Frames(1);
		Assert.Equal("Destroyer", bone.transform.parent.name);
		// The throw adds half the kid's run speed to 1 and doubles it sideways, with 2 upward;
		// running at 4, x would be (1 + 2) times 2, that is 6.
		Assert.Equal(new Vector3((1 + speed * 0.5f) * 2, 2 - Gravity, 0), rig.velocity);
	}

	[Fact]
	public void HigherPriorityTakesTheTargetAndLeavingClearsIt()
	{
		Player kid = Spawn("KidPrefab", Vector3.zero);
		Torch low = MakePickup<Torch>(new Vector3(-1, 0.5f, 0));
		Torch high = MakePickup<Torch>(new Vector3(1, 0.5f, 0), 1);
		Frames(40);
		Assert.Equal(0f, Outline(low));
		// Both torches are in reach, but the priority 1 torch wins and only it is outlined.
		Assert.Equal(0.8f, Outline(high), 3);

		kid.transform.position = new Vector3(10, 0, 0);
		Frames(40);
		Assert.Equal(0f, Outline(high));
		Press("Special");
		// At x 10 both are out of reach, the target is cleared and Special picks up nothing.
		Assert.Null(kid.GetHeldObject());

		kid.transform.position = Vector3.zero;
		Frames(2);
		Press("Special");
		Assert.Same(high, kid.GetHeldObject());
	}

	[Fact]
	public void OldManHoldsOneItemAndATriggerCanTakeIt()
	{
		Player man = Spawn("OldFellaPrefab", Vector3.zero);
		Log log = MakePickup<Log>(new Vector3(1, 0.5f, 0));
		Log other = MakePickup<Log>(new Vector3(-1, 0.5f, 0));
		Frames(40);
		Press("Special");
		Pickup held = man.GetHeldObject();
		Assert.NotNull(held);
		Log spare = held == log ? other : log;
		man.PickupObject(spare);
		// A second pickup is refused while one is held, and the spare is not parented to the old
		// man.
		Assert.Same(held, man.GetHeldObject());
		Assert.Null(spare.transform.parent);

		man.HeldItemTakenByTrigger();
		Assert.Null(man.GetHeldObject());
		Assert.False(held.isValid);
		Assert.Equal("Destroyer", held.transform.parent.name);
	}

	[Fact]
	public void EachKindSwapsItsOwnStateWhileHeld()
	{
		Player kid = Spawn("KidPrefab", Vector3.zero);
		int none = 0, off = LayerMask.NameToLayer("NoPlayerCollide"), surface = LayerMask.NameToLayer("Surface");
		// kind, collider layer while held and after, upward speed of the put-down
		var kinds = new (Pickup pu, int held, int after, float up)[] {
			(MakePickup<Skeleton>(new Vector3(0, 1, 5)), none, none, 2),
			(MakePickup<Torch>(new Vector3(3, 1, 5)), off, none, 2),
			(MakePickup<Log>(new Vector3(6, 1, 5)), off, none, 2),
			(MakePickup<BeachBall>(new Vector3(9, 1, 5)), none, none, 0.75f),
			(MakePickup<BigHeart>(new Vector3(12, 1, 5)), none, none, 0.75f),
			(MakePickup<Denizen>(new Vector3(15, 1, 5)), off, none, 0.75f),
			// LittleMan's PutDown throws again after Denizen's
			(MakePickup<LittleMan>(new Vector3(18, 1, 5)), off, surface, 1.5f),
			(MakePickup<VasePickup>(new Vector3(21, 1, 5)), off, surface, 1.5f) };
		Frames(30);
		Assert.Equal(Vector3.one, kinds[4].pu.transform.localScale);
		// After 30 frames the BigHeart is still at unit scale and the hovering log has turned
		// about Y.
		Assert.NotEqual(0f, kinds[2].pu.transform.eulerAngles.y);

		for (int i = 0; i < kinds.Length; i++)
		{
			var k = kinds[i];
			Rigidbody rig = k.pu.GetComponent<Rigidbody>();
			k.pu.Interact(kid);
			Assert.True(rig.isKinematic && !rig.useGravity);
			Assert.Equal(k.held, k.pu.myCollider.gameObject.layer);
			// Only the first three kinds are checked for the IgnoreGlobalCommands tag while held
			// and Untagged after.
			Assert.True(i >= 3 || k.pu.tag == "IgnoreGlobalCommands");
			kid.PutDownPickUp(k.pu);
			Frames(1);
			Assert.Equal(k.after, k.pu.myCollider.gameObject.layer);
			// The put-down speed is the kind's upward speed less one frame of gravity, for a
			// skeleton 2 - 0.1635.
			Assert.Equal(k.up - Gravity, rig.velocity.y, 4);
			Assert.True(i >= 3 || k.pu.tag == "Untagged");
		}
		Assert.Equal(surface, kinds[7].pu.gameObject.layer);
		// Besides its collider, the vase's whole object ends on Surface, while LittleMan's object
		// stays on layer 0.
		Assert.Equal(none, kinds[6].pu.gameObject.layer);
		Assert.False(kinds[5].pu.transform.FindChild("HELLO").GetComponent<SpriteRenderer>().enabled);
		float spin = kinds[2].pu.transform.eulerAngles.y;
		Frames(30);
		// Once put down the log no longer turns.
		Assert.Equal(spin, kinds[2].pu.transform.eulerAngles.y, 3);
	}

	[Fact]
	public void ABeachBallBouncesOffAWall()
	{
		BoxCollider wall = Make<BoxCollider>(new Vector3(3, 1, 0), "Wall");
		BeachBall ball = MakePickup<BeachBall>(new Vector3(1, 1, 0));
		Rigidbody rig = ball.GetComponent<Rigidbody>();
		rig.useGravity = false;
		rig.velocity = new Vector3(5, 0, 0);
		Frames(30);
		// Moving at 5 from x 1 with gravity off, it meets the wall at x 3 well within 30 frames
		// and heads back.
		Assert.True(rig.velocity.x < 0);
	}
}
