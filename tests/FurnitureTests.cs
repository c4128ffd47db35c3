/*
 * Checks furniture the player uses by pressing Special. This covers chairs that seat and hold the
 * player, one of which dreams into another scene, and a chair that turns a sundial. It also covers
 * two Murphy beds, doors with portals, a spawner with a limit and watchers that turn toward a
 * target. Furniture builds each piece with its sounds and a small trigger and adds the component
 * last, and Door nests a door and a closed portal in a frame. Tests step frames and read
 * positions, rotations, body flags, sounds, the eyelid height and the active scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FurnitureTests : LevelTest
{
	/// <summary>
	/// Names the object after the component type; with no clips given it uses the two chair landing
	/// sounds.
	/// </summary>
	static T Furniture<T>(Vector3 at, params string[] clips) where T : Component
	{
		GameObject go = Build(typeof(T).Name, at);
		Sounds(go, clips.Length > 0 ? clips : new[] { "chair_land", "chair_land_B" });
		Trigger(go, 2);
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Height of the upper eyelid; the normal chair test shows it at 500 while awake.
	/// </summary>
	static float Lid() { return Object.FindObjectOfType<CanvasEyes>().upperEyelid.anchoredPosition.y; }

	[Fact]
	public void LoungeChairSeatsAndHoldsThePlayerUntilItDreamsOfTheGraveyard()
	{
		Kid kid = SpawnKid(Vector3.right * 2);
		Furniture<LoungeChair>(Vector3.right * 3);
		Frames(2);
		// One press seats the player at the chair, raised a quarter unit, with a kinematic body
		// and in transition.
		Press();
		Frames(30);
		Near(new Vector3(3, 0.25f, 0), kid.transform.position);
		Assert.True(kid.rig.isKinematic && kid.inTransition);
		Frames(60);
		// Lying on, the eyelid drops below 500, and the chair goes on until the graveyard loads at
		// WakePoint with the lid at -75.
		Assert.True(Lid() < 500);
		Until(() => SceneManager.GetActiveScene().name == "graveyard");
		Assert.Equal("graveyard", SceneManager.GetActiveScene().name);
		Assert.Equal("WakePoint", TransferData.arriveAt);
		Assert.Equal(-75, Lid());
	}

	[Fact]
	public void LoungeChairIsLeftBySpecialMovingBackOrByMovingAtOnce()
	{
		Kid kid = SpawnKid(Vector3.right * 2);
		Furniture<LoungeChair>(Vector3.right * 3);
		Frames(2);
		Press();
		Frames(60);
		// A second press after 60 frames puts the player back where it stood, with the eyelid
		// open.
		Press();
		Frames(40);
		Near(Vector3.right * 2, kid.transform.position);
		Assert.False(kid.rig.isKinematic || kid.inTransition);
		Assert.Equal(500, Lid());
		Press();
		Frames(40);
		// Seated again, pushing right leaves the chair at once and carries the player past it.
		Input.SetAxis("Horizontal", 1);
		Frames(20);
		Assert.False(kid.rig.isKinematic || kid.inTransition);
		Assert.True(kid.transform.position.x > 3.1f);
	}

	[Fact]
	public void NormalChairSeatsWithoutSleep()
	{
		Kid kid = SpawnKid(Vector3.right * 2);
		Furniture<NormalChair>(Vector3.right * 3);
		Frames(2);
		Press();
		Frames(120);
		Near(new Vector3(3, 0.25f, 0), kid.transform.position);
		Assert.True(kid.rig.isKinematic);
		// Even after 120 seated frames the eyelid stays at 500.
		Assert.Equal(500, Lid());
		Press();
		Frames(40);
		Assert.False(kid.rig.isKinematic || kid.inTransition);
	}

	[Fact]
	public void SundialChairTurnsItsSundialToTheChairWhileSittingAndBackAfter()
	{
		SpawnKid(Vector3.right * 2);
		// The sundial sits four units behind the chair along z, so while seated its right should
		// point along +z; 300 frames after standing it faces +x again.
		Furniture<SundialChair>(Vector3.right * 3).sundial = Build("Sundial", new Vector3(3, 0, -4)).AddComponent<WatchTarget>();
		Transform dial = GameObject.Find("Sundial").transform;
		Frames(2);
		Press();
		Frames(120);
		Near(Vector3.forward, dial.right);
		Press();
		Frames(300);
		Near(Vector3.right, dial.right);
	}

	[Fact]
	public void MurphyBedSwingsAndSwingsAgainOnlyOnceItsHandleFinished()
	{
		Kid kid = SpawnKid(Vector3.zero);
		MurphyBed bed = Furniture<MurphyBed>(Vector3.right, "bed_creak");
		Transform handle = Child(bed.gameObject, "Handle", typeof(MBehaviour)).transform;
		Frames(2);
		Press();
		Frames(8);
		// Eight frames in, the bed has swung a few degrees below 360 and its handle has turned 10
		// to 15 degrees.
		Assert.InRange(bed.transform.localEulerAngles.z, 354, 359);
		Assert.InRange(handle.localEulerAngles.z, 10, 15);
		// An interaction during that swing must not restart it: the handle comes to rest within
		// twelve frames, and only then does another interaction swing it again.
		bed.Interact(kid);
		Frames(12);
		Assert.Equal(0, Quaternion.Angle(Quaternion.identity, handle.localRotation), 1);
		bed.Interact(kid);
		Frames(8);
		Assert.InRange(handle.localEulerAngles.z, 10, 15);
	}

	[Fact]
	public void ColdMurphyBedTogglesOpenAndClosed()
	{
		Kid kid = SpawnKid(Vector3.zero);
		MurphyBed_Cold bed = Furniture<MurphyBed_Cold>(Vector3.right, "bed_creak");
		// Starting open at 95 degrees, each press toggles it to 0, 95, then 0.
		bed.transform.localEulerAngles = Vector3.forward * 95;
		Child(bed.gameObject, "Handle");
		Frames(2);
		foreach (float z in new[] { 0f, 95f, 0f })
		{
			Press();
			Frames(20);
			Assert.Equal(z, bed.transform.localEulerAngles.z, 1);
		}
	}

	/// <summary>A door in its frame beside a closed portal.</summary>
	static DoorEffect Door(bool locked)
	{
		GameObject frame = Build("Frame", Vector3.right);
		DoorEffect door = Furniture<DoorEffect>(Vector3.right, "Door_Open", "Door_Close", "Door_Jostle");
		door.transform.SetParent(frame.transform);
		// The door rests at 45 degrees about y and is set to shut itself after openFor.
		door.transform.localEulerAngles = Vector3.up * 45;
		door.closeSelf = door.hasPortal = true;
		door.openFor = 2;
		door.isLocked = locked;
		GameObject portal = Child(frame, "Portal");
		Sounds(portal, "portal_hum").audioSrc.loop = true;
		// The teleporter sits far off at x = 20 with it and its trigger disabled, so the portal
		// starts closed.
		GameObject bit = Child(portal, "Bit", typeof(Teleporter));
		bit.transform.position = Vector3.right * 20;
		Trigger(bit, 1).enabled = bit.GetComponent<Teleporter>().enabled = false;
		return door;
	}

	[Fact]
	public void DoorOpensTogglingItsPortalThenClosesItselfAfterOpenFor()
	{
		SpawnKid(Vector3.zero);
		DoorEffect door = Door(false);
		Teleporter portal = Object.FindObjectOfType<Teleporter>();
		Frames(2);
		Press();
		// Opening swings the door to 110 degrees and turns on the teleporter, its trigger and the
		// portal hum; 80 frames later all is off again, the door back at 45 with the close sound.
		Frames(70);
		Assert.True(door.isOpen && portal.enabled && portal.GetComponent<BoxCollider>().enabled);
		Assert.Equal(110, door.transform.localEulerAngles.y, 1);
		Assert.True(portal.transform.parent.GetComponent<AudioSource>().isPlaying);
		Frames(80);
		Assert.False(door.isOpen || portal.enabled || portal.GetComponent<BoxCollider>().enabled);
		Assert.False(portal.transform.parent.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(45, door.transform.localEulerAngles.y, 1);
		Assert.Equal("Door_Close", door.audioPlayer.audioSrc.clip.name);
	}

	[Fact]
	public void ALockedDoorWobblesButStaysShut()
	{
		Kid kid = SpawnKid(Vector3.zero);
		DoorEffect door = Door(true);
		Frames(2);
		Press();
		// A locked door only wobbles below 45, settles back within 20 frames, keeps its portal
		// shut and plays the jostle sound.
		Frames(6);
		Assert.InRange(door.transform.localEulerAngles.y, 39, 44);
		Frames(20);
		Assert.Equal(45, door.transform.localEulerAngles.y, 1);
		Assert.False(door.isOpen || Object.FindObjectOfType<Teleporter>().enabled);
		Assert.Equal("Door_Jostle", door.audioPlayer.audioSrc.clip.name);
	}

	[Fact]
	public void InteractSpawnerSpawnsAtItsOffsetUpToItsLimit()
	{
		SpawnKid(Vector3.zero);
		InteractSpawner spawner = Furniture<InteractSpawner>(Vector3.right, "pop");
		spawner.spawnObject = Prefab("Ball", typeof(MBehaviour));
		spawner.spawnOffset = Vector3.up * 3;
		spawner.spawnLimit = 2;
		Frames(2);
		// Three presses with a limit of two leave two clones, the second at the spawner's (1,0,0)
		// plus the (0,3,0) offset.
		for (int i = 0; i < 3; i++) Press();
		GameObject[] balls = System.Array.FindAll(Object.FindObjectsOfType<GameObject>(), g => g.name == "Ball(Clone)");
		Assert.Equal(2, balls.Length);
		Near(new Vector3(1, 3, 0), balls[1].transform.position);
	}

	[Fact]
	public void BishopCircleTurnsItsWatchersToThePlayerAndBack()
	{
		Kid kid = SpawnKid(Vector3.left * 20);
		GameObject circle = Build("BishopCircle", Vector3.zero);
		Trigger(circle, 10);
		Transform a = Child(circle, "BishopA", typeof(WatchTarget)).transform, b = Child(circle, "BishopB", typeof(WatchTarget)).transform;
		a.position = Vector3.left * 2; b.position = Vector3.right * 2;
		circle.AddComponent<BishopCircle>();
		Frames(2);
		// From bishops at x = -2 and 2, the player at (0,0,3) lies along (2,0,3) and (-2,0,3),
		// which their right vectors should match; once it leaves, both return to +x.
		kid.transform.position = Vector3.forward * 3;
		Frames(90);
		Near(new Vector3(2, 0, 3).normalized, a.right);
		Near(new Vector3(-2, 0, 3).normalized, b.right);
		kid.transform.position = Vector3.left * 20;
		Frames(300);
		Near(Vector3.right, a.right);
		Near(Vector3.right, b.right);
	}

	[Fact]
	public void AWatcherToldToStopWithoutReturningKeepsFacingItsTarget()
	{
		WatchTarget watcher = Build("Watcher", Vector3.zero).AddComponent<WatchTarget>();
		Frames(1);
		watcher.StartWatching(Build("Target", Vector3.back * 5).transform);
		Frames(120);
		// With false the watcher does not turn back, so it keeps facing the target five units
		// along -z.
		watcher.StopWatching(false);
		Frames(300);
		Near(Vector3.back, watcher.transform.right);
	}
}
