/*
 * Builds small altar levels in code and runs them frame by frame to check how collection spots,
 * carried items, followers and the player count toward an altar's unlock, and how that progress is
 * saved and read back. Level puts each object together with its parts and children, then activates
 * it. AltarTests calls Level.Open from its constructor, and each test places the kid, an altar and
 * its spots, runs Frames and asserts on the scene. Most tests end by calling NextStart, which
 * rebuilds the world from the save, and then check that a fresh copy of the level starts already
 * unlocked.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Builds the objects a level holds; a root is wired while inactive and wakes as a loaded scene's objects do.</summary>
internal static class Level
{
	/// <summary>
	/// Resets the static state every test reads (character choice, unlocks, save slots, current
	/// slot), then lays a 400 by 400 ground box on the Surface layer whose top is at y = 0, since
	/// its centre is at -0.5 and it is 1 thick.
	/// </summary>
	internal static void Open()
	{
		CharacterSelect.isChoosing = false;
		CharacterSelect.unlocked = Unlocks.kid | Unlocks.house;
		SaveLoad.saveSlots = new List<Slot>();
		Slot.current = new Slot();
		GameObject ground = Obj("Ground", new Vector3(0, -0.5f, 0));
		ground.AddComponent<BoxCollider>().size = new Vector3(400, 1, 400);
		ground.layer = LayerMask.NameToLayer("Surface");
		ground.SetActive(true);
	}

	/// <summary>
	/// With no parent the object starts inactive, and the caller must call SetActive(true) once it
	/// is wired. With a parent it is attached with worldPositionStays false, so at is a local
	/// offset from the parent.
	/// </summary>
	internal static GameObject Obj(string name, Vector3 at, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent == null) go.SetActive(false); else go.transform.SetParent(parent, false);
		go.transform.localPosition = at;
		return go;
	}

	/// <summary>
	/// Makes a child named child at the parent's origin and returns the new component; Shown and
	/// Transform.Find later look the part up by this name.
	/// </summary>
	internal static T Add<T>(GameObject parent, string child) where T : Component
	{
		return Obj(child, Vector3.zero, parent.transform).AddComponent<T>();
	}

	/// <summary>
	/// Each clip is 22050 samples at 44100 Hz on one channel, so half a second long.
	/// </summary>
	internal static AudioPlayer Sounds(GameObject go, params string[] clips)
	{
		go.AddComponent<AudioSource>();
		AudioPlayer player = go.AddComponent<AudioPlayer>();
		foreach (string clip in clips) player.clips.Add(AudioClip.Create(clip, 22050, 1, 44100, false));
		return player;
	}

	/// <summary>
	/// The cast throws InvalidCastException if GetPlayer returns a player that is not a Kid.
	/// </summary>
	internal static Kid Kid(Vector3 at)
	{
		GameTest.Spawner("KidPrefab", at).Spawn();
		return (Kid)Player.GetPlayer();
	}

	/// <summary>
	/// The trigger, the kinematic Rigidbody and the Eyes child with its SpriteRenderer, which
	/// starts hidden, are all in place before the Follower component is added and the root is
	/// activated.
	/// </summary>
	internal static T Follower<T>(Vector3 at) where T : Follower
	{
		GameObject go = Obj(typeof(T).Name, at);
		go.layer = LayerMask.NameToLayer("Follower");
		GameTest.Trigger(go, 1);
		go.AddComponent<Rigidbody>().isKinematic = true;
		SpriteEnabler eyes = Add<SpriteEnabler>(go, "Eyes");
		eyes.sprites.Add(eyes.gameObject.AddComponent<SpriteRenderer>());
		eyes.startEnabled = false;
		T follower = go.AddComponent<T>();
		go.SetActive(true);
		return follower;
	}

	/// <summary>
	/// Instantiates the loaded painting prefab and moves the clone to a world position; kind is
	/// Cat, Cactus or Couple in these tests.
	/// </summary>
	internal static Painting Painting(string kind, Vector3 at)
	{
		GameObject go = Object.Instantiate(Resources.Load<GameObject>("Paintings/Painting_" + kind));
		go.transform.position = at;
		return go.GetComponent<Painting>();
	}

	/// <summary>
	/// The altar stands at z = 30, so its unlock point is at world (0, 2, 30). The Reward object is
	/// itself a tagged scene object, and AltarUnlocksOnlyOnce counts it together with its clones.
	/// </summary>
	internal static T Altar<T>(int need) where T : Altar
	{
		GameObject go = Obj("Altar", new Vector3(0, 0, 30));
		Add<MBehaviour>(go, "IronGate");
		T altar = go.AddComponent<T>();
		altar.collectionAudio = Sounds(go, "Altar_unlock");
		altar.unlockPrefab = new GameObject("Reward") { tag = "Reward" };
		altar.unlockPosition = Obj("UnlockPosition", Vector3.up * 2, go.transform).transform;
		altar.collectionRequirements = need;
		go.SetActive(true);
		return altar;
	}

	/// <summary>
	/// Shape shared by every spot: a trigger sphere of radius 1, and a NotifySphere child 2 above
	/// it with its own sounds and a MeshRenderer that starts hidden. wire adds the parts and fields
	/// of one spot type before the root is activated.
	/// </summary>
	static T Spot<T>(Altar altar, Vector3 at, System.Action<T> wire) where T : CollectionTrigger
	{
		GameObject go = Obj(typeof(T).Name, at);
		SphereCollider area = go.AddComponent<SphereCollider>();
		area.isTrigger = true;
		area.radius = 1;
		GameObject sphere = Obj("NotifySphere", Vector3.up * 2, go.transform);
		sphere.AddComponent<MBehaviour>();
		Sounds(sphere, "collect", "lose");
		T spot = go.AddComponent<T>();
		spot.notifySphere = sphere.AddComponent<MeshRenderer>();
		spot.notifySphere.enabled = false;
		spot.notifyAltar = altar;
		spot.relatedUnlock = Unlocks.lantern;
		wire(spot);
		go.SetActive(true);
		return spot;
	}

	/// <summary>
	/// place is one bit (1, 2, 4 or 8 in the tests) cast to GooAltarProgress, and the tests expect
	/// all four together to read back as GooAltarProgress.all. With duck false the grave takes a
	/// plain skeleton and leaves a duck one, as SpotsTakeOnlyMatchingLetGoItems checks.
	/// </summary>
	internal static GooCollectionTrigger Grave(Altar altar, Vector3 at, int place, bool duck = false)
	{
		return Spot<GooCollectionTrigger>(altar, at, s =>
		{
			Add<MeshRenderer>(s.gameObject, "graveDirt").enabled = false;
			s.altarPlace = (GooAltarProgress)place;
			s.collectDuck = duck;
		});
	}

	internal static CrystalCollectionTrigger Crystal(Altar altar, Vector3 at, int place)
	{
		return Spot<CrystalCollectionTrigger>(altar, at, s =>
		{
			Add<MeshRenderer>(s.gameObject, "Highlight");
			s.altarPlace = (CrystalAltarProgress)place;
		});
	}

	/// <summary>
	/// Builds the Bezier/Flame and Bezier/Repellant parts (with sphere_smooth, Light and Halo) that
	/// the mill test expects to be shown or enabled once a torch is taken.
	/// </summary>
	internal static MillCollectionTrigger Mill(Altar altar, Vector3 at, int place)
	{
		return Spot<MillCollectionTrigger>(altar, at, s =>
		{
			s.altarPlace = (MillAltarProgress)place;
			s.bezierTransform = Obj("Bezier", Vector3.up, s.transform).transform;
			Add<MeshRenderer>(s.bezierTransform.gameObject, "Flame");
			GameObject repellant = Obj("Repellant", Vector3.zero, s.bezierTransform);
			repellant.AddComponent<Repellant>();
			repellant.AddComponent<Halo>();
			Add<MeshRenderer>(repellant, "sphere_smooth");
			Add<Light>(repellant, "Light");
		});
	}

	/// <summary>
	/// kind is the painting bit this prism takes. The two PrismTop children start at local x = 0
	/// and 1, and the test expects PrismTop1 back at x = 0, PrismGlow active and the BoxCollider
	/// enabled after the close.
	/// </summary>
	internal static HellCollectionTrigger Prism(Altar altar, Vector3 at, PaintingProgress kind)
	{
		return Spot<HellCollectionTrigger>(altar, at, s =>
		{
			s.relatedMemorabilia = kind;
			s.movementAudio = Sounds(s.gameObject, "Prism_Raise", "Prism_Close");
			s.ringPrefab = Resources.Load<GameObject>("Players/HoverRing");
			for (int i = 0; i < 2; i++) Obj("PrismTop" + i, new Vector3(i, 1, 0), s.transform).AddComponent<MBehaviour>();
			Obj("PrismGlow", Vector3.zero, s.transform);
			s.gameObject.AddComponent<BoxCollider>().enabled = false;
		});
	}

	/// <summary>
	/// duck is applied only when the item is a Skeleton; for any other Pickup it is ignored.
	/// </summary>
	internal static T Item<T>(Vector3 at, bool duck = false) where T : Pickup
	{
		GameObject go = Obj(typeof(T).Name, at);
		go.AddComponent<Rigidbody>();
		// A skeleton's box is on itself, a torch's on a child.
		(typeof(T) == typeof(Torch) ? Obj("Stick", Vector3.zero, go.transform) : go).AddComponent<BoxCollider>().size = Vector3.one * 0.5f;
		Add<SpriteRenderer>(go, "Sprite");
		GameTest.Trigger(Obj("Reach", Vector3.zero, go.transform), 2);
		T item = go.AddComponent<T>();
		if (item is Skeleton skeleton) skeleton.isDuck = duck;
		go.SetActive(true);
		return item;
	}
}

public class AltarTests : GameTest
{
	/// <summary>
	/// xUnit builds a new instance for each test, so every test starts with fresh ground and
	/// cleared save state.
	/// </summary>
	public AltarTests() { Level.Open(); }

	/// <summary>The saved slot as the next start reads it, in an emptied world.</summary>
	static Slot NextStart()
	{
		// Level.Open then sets Slot.current to a new Slot, so any progress in the returned slot
		// comes only from SaveLoad.Load; the test fails if Load returns false.
		Engine.Reset();
		Level.Open();
		Assert.True(SaveLoad.Load());
		return Slot.current;
	}

	static void AssertUnlocked(Altar altar)
	{
		Assert.True(altar.hasSpawned);
		// The clone takes the prefab name with (Clone) added, so this finds the spawned reward and
		// checks that it sits at the unlock point.
		Assert.Equal(altar.unlockPosition.position, GameObject.Find("Reward(Clone)").transform.position);
	}

	/// <summary>
	/// A missing part or renderer throws NullReferenceException rather than returning false.
	/// </summary>
	static bool Shown(Component spot, string part) { return spot.transform.Find(part).GetComponent<Renderer>().enabled; }

	[Fact]
	public void GravesTakeLetGoSkeletonsAndUnlockTheAltar()
	{
		// Each skeleton lies 0.6 to the side of its grave and 0.25 below the grave's centre, about
		// 0.65 away, which is inside the radius-1 trigger. The kid at z = -10 is far from all
		// four, so the graves are expected to take the bones without the player.
		Level.Kid(new Vector3(0, 0, -10));
		Altar altar = Level.Altar<Altar>(4);
		var graves = new GooCollectionTrigger[4];
		var bones = new Skeleton[4];
		for (int i = 0; i < 4; i++)
		{
			graves[i] = Level.Grave(altar, new Vector3(i * 4, 0.5f, 0), 1 << i);
			bones[i] = Level.Item<Skeleton>(new Vector3(i * 4 + 0.6f, 0.25f, 0));
		}
		Frames(3);
		Assert.False(bones[0].isValid);
		Assert.False(graves[0].isCollected);
		Frames(30);
		for (int i = 0; i < 4; i++)
		{
			Assert.Equal(graves[i].transform.position, bones[i].transform.position);
			Assert.False(bones[i].GetComponentInChildren<SpriteRenderer>().enabled);
			Assert.True(Shown(graves[i], "graveDirt") && graves[i].notifySphere.enabled);
		}
		AssertUnlocked(altar);

		// After the save round trip, a rebuilt altar with fresh graves and no skeletons is
		// expected to unlock within one frame, with each grave's dirt already shown.
		Assert.Equal(GooAltarProgress.all, NextStart().gooAltarProgress);
		altar = Level.Altar<Altar>(4);
		GooCollectionTrigger grave = Level.Grave(altar, Vector3.zero, 1);
		for (int i = 1; i < 4; i++) Level.Grave(altar, new Vector3(i * 4, 0, 0), 1 << i);
		Frames(1);
		Assert.True(grave.isCollected && Shown(grave, "graveDirt") && altar.hasSpawned);
	}

	[Fact]
	public void CrystalSpotsCountFollowersAndThePlayerThenTheAltarStopsThemAndSavesAllPlaces()
	{
		Kid kid = Level.Kid(Vector3.zero);
		CrystalAltar altar = Level.Altar<CrystalAltar>(4);
		var followers = new Follower[3];
		var spots = new CrystalCollectionTrigger[4];
		for (int i = 0; i < 4; i++) spots[i] = Level.Crystal(altar, new Vector3(10 + i * 4, 0.5f, 0), 1 << i);
		// The followers start at the kid's position, and two frames later all three are expected
		// in the kid's FollowQ. The spots at x = 10 to 22 are clear of them.
		for (int i = 0; i < 3; i++) followers[i] = Level.Follower<Follower>(Vector3.up * 0.5f);
		Frames(2);
		FollowQ queue = kid.GetComponent<FollowQ>();
		Assert.Equal(3, queue.followers.Count);
		for (int i = 0; i < 3; i++) followers[i].transform.position = spots[i].transform.position;
		Frames(1);
		Assert.True(spots[2].isCollected && Shown(spots[2], "Highlight"));
		Assert.False(altar.hasSpawned);
		// Three of four places filled leave the saved crystal progress at none, so the places only
		// count toward the save once the altar unlocks.
		Assert.Equal(CrystalAltarProgress.none, Slot.current.crystalAltarProgress);

		// The kid on the fourth spot makes four of four. The test expects this to unlock the
		// altar, empty the FollowQ and leave the followers standing still for ten frames.
		kid.transform.position = spots[3].transform.position;
		Frames(1);
		AssertUnlocked(altar);
		Assert.Empty(queue.followers);
		Vector3 stopped = followers[0].transform.position;
		Frames(10);
		Assert.Equal(stopped, followers[0].transform.position);

		Assert.Equal(CrystalAltarProgress.all, NextStart().crystalAltarProgress);
		Level.Kid(Vector3.zero);
		altar = Level.Altar<CrystalAltar>(4);
		for (int i = 0; i < 4; i++) Level.Crystal(altar, new Vector3(10 + i * 4, 0.5f, 0), 1 << i);
		Frames(1);
		Assert.True(altar.hasSpawned);
	}

	[Fact]
	public void MillSpotsTakeLetGoTorchesLightUpAndUnlockTheAltar()
	{
		Level.Kid(new Vector3(0, 0, -10));
		Altar altar = Level.Altar<Altar>(4);
		var mills = new MillCollectionTrigger[4];
		var torches = new Torch[4];
		for (int i = 0; i < 4; i++)
		{
			mills[i] = Level.Mill(altar, new Vector3(i * 4, 0.5f, 0), 1 << i);
			torches[i] = Level.Item<Torch>(new Vector3(i * 4 + 0.6f, 0.25f, 0));
		}
		Frames(2);
		Assert.False(Shown(mills[0], "Bezier/Flame"));
		Frames(30);
		for (int i = 0; i < 4; i++)
		{
			// Uses the Unity-style null check, which is true once a torch object has been
			// destroyed.
			Assert.True(torches[i] == null);
			Assert.True(Shown(mills[i], "Bezier/Flame") && Shown(mills[i], "Bezier/Repellant/sphere_smooth") && mills[i].notifySphere.enabled);
			Assert.True(mills[i].GetComponentInChildren<Light>().enabled && ((Behaviour)mills[i].GetComponentInChildren<Repellant>().GetComponent("Halo")).enabled);
		}
		AssertUnlocked(altar);

		// Unlike the graves, only mill 1 is checked for a shown flame after the reload, along with
		// the unlock.
		Assert.Equal(MillAltarProgress.all, NextStart().millAltarProgress);
		altar = Level.Altar<Altar>(4);
		MillCollectionTrigger mill = Level.Mill(altar, Vector3.zero, 1);
		for (int i = 1; i < 4; i++) Level.Mill(altar, new Vector3(i * 4, 0, 0), 1 << i);
		Frames(1);
		Assert.True(Shown(mill, "Bezier/Flame") && altar.hasSpawned);
	}

	[Fact]
	public void PrismsCloseOnTheirPaintingsThenGlowAndTheGateRises()
	{
		Level.Kid(new Vector3(0, 0, -10));
		HellGate gate = Level.Altar<HellGate>(3);
		var prisms = new HellCollectionTrigger[3];
		var paintings = new Painting[3];
		string[] kinds = { "Cat", "Cactus", "Couple" };
		for (int i = 0; i < 3; i++)
		{
			prisms[i] = Level.Prism(gate, new Vector3(i * 4, 0.5f, 0), (PaintingProgress)(1 << i));
			paintings[i] = Level.Painting(kinds[i], new Vector3(i * 4 + 0.5f, 1, 0));
		}
		// At 30 frames each painting is expected at its prism's position, with neither the
		// painting taken nor the prism collected. By 260 frames all three are collected, and the
		// gate reaches local y = 75 within another 450 frames.
		Frames(30);
		Assert.Equal(prisms[0].transform.position, paintings[0].transform.position);
		Assert.False(paintings[0].isValid || prisms[0].isCollected);
		Frames(230);
		for (int i = 0; i < 3; i++)
		{
			Assert.True(prisms[i].isCollected && paintings[i] == null);
			Assert.True(prisms[i].transform.Find("PrismGlow").gameObject.activeSelf && prisms[i].GetComponent<BoxCollider>().enabled);
			Assert.Equal(0f, prisms[i].transform.Find("PrismTop1").localPosition.x, 3);
		}
		Assert.Equal(3, Object.FindObjectsOfType<HoverRing>().Length);
		Assert.True(gate.hasSpawned);
		Frames(450);
		Assert.Equal(75f, gate.transform.Find("IronGate").localPosition.y, 2);

		Assert.Equal(PaintingProgress.all, NextStart().paintingsPlaced);
		gate = Level.Altar<HellGate>(3);
		for (int i = 0; i < 3; i++) Level.Prism(gate, new Vector3(i * 4, 0.5f, 0), (PaintingProgress)(1 << i));
		// With PaintingProgress.all loaded, the rebuilt gate is given 250 frames to report
		// hasSpawned, where the other altars need one.
		Frames(250);
		Assert.True(gate.hasSpawned);
	}

	[Fact]
	public void AltarUnlocksOnlyOnce()
	{
		Level.Kid(new Vector3(0, 0, -10));
		// The need is 1 but both graves are filled, so one clone is expected: the Reward object
		// Level.Altar made plus that clone are the two tagged objects.
		Altar altar = Level.Altar<Altar>(1);
		for (int i = 0; i < 2; i++)
		{
			Level.Grave(altar, new Vector3(i * 4, 0.5f, 0), 1 << i);
			Level.Item<Skeleton>(new Vector3(i * 4, 0.25f, 0));
		}
		Frames(20);
		Assert.Equal(2, GameObject.FindGameObjectsWithTag("Reward").Length);
	}

	[Fact]
	public void ASpotMarkedCollectedInTheSceneCountsAtStart()
	{
		// No kid is spawned. A grave flagged collected before its first frame is expected to meet
		// the need of 1 right away.
		Altar altar = Level.Altar<Altar>(1);
		GooCollectionTrigger grave = Level.Grave(altar, Vector3.zero, 1);
		grave.isCollected = true;
		Frames(1);
		Assert.True(altar.hasSpawned && grave.notifySphere.enabled);
	}

	[Fact]
	public void CrystalSpotUncountsWhenLeftOnlyBeforeTheUnlock()
	{
		Kid kid = Level.Kid(Vector3.zero);
		Altar altar = Level.Altar<Altar>(2);
		CrystalCollectionTrigger spot = Level.Crystal(altar, new Vector3(0, 0.5f, 0), 1);
		Level.Crystal(altar, new Vector3(10, 0.5f, 0), 2);
		Follower follower = Level.Follower<Follower>(new Vector3(10, 0.5f, 20));
		Frames(2);
		Assert.True(spot.isCollected);
		// A kinematic box that enters the spot and then moves 5 away must not uncount it while the
		// kid still stands on it.
		BoxCollider passer = Make<BoxCollider>(Vector3.zero, "Passer");
		passer.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		Frames(1);
		passer.transform.position = Vector3.right * 5;
		Frames(1);
		Assert.True(spot.isCollected);
		// Moving the kid 5 back along z takes it out of the radius-1 spot, which uncounts the spot
		// because the altar is still locked.
		kid.transform.position = new Vector3(0, 0, -5);
		Frames(2);
		Assert.False(spot.isCollected || Shown(spot, "Highlight"));
		kid.transform.position = Vector3.zero;
		Frames(2);
		Assert.False(altar.hasSpawned);

		// The follower moves onto the second spot, making two of two for the unlock.
		follower.transform.position = new Vector3(10, 0.5f, 0);
		Frames(1);
		Assert.True(altar.hasSpawned);
		// After the unlock the same move leaves the spot collected and highlighted for 30 frames.
		kid.transform.position = new Vector3(0, 0, -5);
		Frames(30);
		Assert.True(spot.isCollected && Shown(spot, "Highlight"));
	}

	[Fact]
	public void SpotsTakeOnlyMatchingLetGoItems()
	{
		Kid kid = Level.Kid(Vector3.zero);
		Altar altar = Level.Altar<Altar>(4);
		GooCollectionTrigger grave = Level.Grave(altar, new Vector3(5, 0.5f, 0), 1);
		Skeleton duck = Level.Item<Skeleton>(new Vector3(5.5f, 0.25f, 0), true);
		Skeleton bone = Level.Item<Skeleton>(new Vector3(0.5f, 0.25f, 0));
		Level.Prism(altar, new Vector3(10, 0.5f, 0), PaintingProgress.cat);
		Painting cactus = Level.Painting("Cactus", new Vector3(10, 1, 0));
		Frames(2);
		// Holding Special for 20 frames is expected to leave the kid holding the bone, which is
		// 0.5 from the kid, while the duck skeleton is 5.5 away.
		Input.SetButton("Special", true);
		Frames(20);
		Assert.Equal(bone, kid.GetHeldObject());
		// While Special stays held the bone is not let go, so nothing at the grave or the prism
		// changes.
		kid.transform.position = new Vector3(5, 0, 0);
		Frames(10);
		Assert.True(duck.isValid && bone.isValid && cactus.isValid);
		Assert.False(grave.isCollected);

		// Releasing and pressing again lets go of the bone at the grave. The grave takes it, the
		// duck skeleton already lying there stays valid, and so does the cactus painting on the
		// cat prism.
		Input.SetButton("Special", false);
		Frames(1);
		Input.SetButton("Special", true);
		Frames(30);
		Assert.Null(kid.GetHeldObject());
		Assert.True(grave.isCollected && duck.isValid && cactus.isValid);
		Assert.False(bone.isValid);
		// A Cat painting placed on the cat prism is expected to be taken within two frames, unlike
		// the cactus.
		Painting cat = Level.Painting("Cat", new Vector3(10, 1, 0));
		Frames(2);
		Assert.False(cat.isValid);
	}
}
