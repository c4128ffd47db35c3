/*
 * Exercises the follow queue that a player object gets. Plain, pawn, truck, chaser and painting
 * followers are built in the level opened by the constructor, and the player is placed at the
 * origin. Each test steps frames and moves the player's transform directly. It then checks queue
 * order, spacing, dropping, audio, scene changes and saved progress. MakeChaser and Render
 * assemble the extra parts those followers need before they are switched on.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FollowerTests : GameTest
{
	public FollowerTests() { Level.Open(); }

	/// <summary>
	/// Straight-line distance between two components' objects; the spacing checks below compare it
	/// with 1 to one decimal place.
	/// </summary>
	static float Gap(Component a, Component b) { return Vector3.Distance(a.transform.position, b.transform.position); }

	/// <summary>
	/// Builds a chaser with the parts its components look up: a kinematic, gravity-free body, a
	/// 16-unit trigger, a bobbing stake with its own small trigger, a face holding two chomping
	/// jaws and spinning, flipping eyes, a shutdown sound and two audio sources.
	/// </summary>
	static Chaser MakeChaser(Vector3 at)
	{
		GameObject go = Level.Obj("Chaser", at);
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;
		Trigger(go, 16);
		Trigger(Level.Obj("Stake", Vector3.zero, go.transform), 1).gameObject.AddComponent<SinPosition>();
		GameObject face = Level.Obj("Face", Vector3.up, go.transform);
		face.AddComponent<MBehaviour>();
		Level.Add<Chomp>(face, "teeth_top");
		Level.Add<Chomp>(face, "teeth_btm");
		Level.Add<ScaleFlip>(Level.Add<Spin>(face, "Eyes").gameObject, "Eye");
		Level.Sounds(go, "shutdown");
		Chaser chaser = go.AddComponent<Chaser>();
		chaser.jackhammerAudio = Level.Add<AudioSource>(go, "Jackhammer");
		chaser.jackhammerAudio.loop = true;
		chaser.gotEmAudio = Level.Add<AudioSource>(go, "GotEm");
		// A one-second mono clip at 44100 Hz, so the death sound is a real clip the repellant test
		// can find among playing sources.
		chaser.deathClip = AudioClip.Create("chaser_death", 44100, 1, 44100, false);
		// Switched on only after all parts and fields are set, so the chaser starts with them in
		// place.
		go.SetActive(true);
		return chaser;
	}

	[Fact]
	public void FollowersQueueBehindThePlayerCloseGapsAndObeyStops()
	{
		Kid kid = Level.Kid(Vector3.zero);
		PawnFollower pawn = Level.Follower<PawnFollower>(Vector3.up * 0.5f);
		Follower a = Level.Follower<Follower>(Vector3.up * 0.5f), b = Level.Follower<Follower>(Vector3.up * 0.5f);
		SpriteRenderer eyes = pawn.GetComponentInChildren<SpriteRenderer>();
		// Two frames let the followers find the player and join its queue before the queue is
		// read.
		Frames(2);
		FollowQ queue = kid.GetComponent<FollowQ>();
		// Followers queue in the order they were made, the pawn first.
		Assert.Equal(new Follower[] { pawn, a, b }, queue.followers);
		Assert.True(eyes.enabled);
		kid.transform.position = new Vector3(6, 0, 0);
		// After a six-unit move and 120 frames, each one should have closed up to about one unit
		// behind the one ahead.
		Frames(120);
		Assert.Equal(1f, Gap(kid, pawn), 1);
		Assert.Equal(1f, Gap(pawn, a), 1);
		Assert.Equal(1f, Gap(a, b), 1);

		// Stopping the middle follower removes only it; b should then close up behind the pawn.
		a.StopFollow();
		Frames(120);
		Assert.Equal(new Follower[] { pawn, b }, queue.followers);
		Assert.Equal(1f, Gap(pawn, b), 1);

		// Special drops b but not the pawn, whose eyes stay on; only StopFollowers empties the
		// queue and turns those eyes off.
		Input.SetButton("Special", true);
		Frames(1);
		Assert.Equal(new Follower[] { pawn }, queue.followers);
		Assert.True(eyes.enabled);
		kid.StopFollowers();
		Assert.Empty(queue.followers);
		Assert.False(eyes.enabled);
	}

	[Fact]
	public void FollowerLeftBeyondLoseDistanceIsDroppedOnlyAfterItsWait()
	{
		Kid kid = Level.Kid(Vector3.zero);
		Follower follower = Level.Follower<Follower>(Vector3.up * 0.5f);
		Frames(2);
		FollowQ queue = kid.GetComponent<FollowQ>();
		// Sixty units away the follower is not dropped at once; it stays queued after the first
		// frame.
		kid.transform.position = new Vector3(60, 0, 0);
		Frames(1);
		Assert.Single(queue.followers);
		Frames(130);
		// After the wait, moving far again drops it, and from then on it stays where it was left.
		kid.transform.position = new Vector3(-60, 0, 0);
		Frames(1);
		Assert.Empty(queue.followers);
		Vector3 left = follower.transform.position;
		Frames(10);
		Assert.Equal(left, follower.transform.position);
	}

	[Fact]
	public void TruckWithinReachTurnsToFaceThePlayerThenDrives()
	{
		Kid kid = Level.Kid(Vector3.zero);
		GameObject go = Level.Obj("Semi", new Vector3(8, -13, 0));
		Trigger(go, 30);
		go.AddComponent<Rigidbody>().isKinematic = true;
		Level.Add<SinScale>(go, "Sprite");
		AudioPlayer engine = Level.Sounds(go, "truck_idleStart", "truck_idle");
		Semi semi = go.AddComponent<Semi>();
		semi.startupAudio = Level.Sounds(Level.Obj("Startup", Vector3.zero, go.transform), "truck_start");
		semi.honkAudio = Level.Sounds(Level.Obj("Honk", Vector3.zero, go.transform), "honk", "honk_off");
		go.SetActive(true);
		// Ten frames with the truck one unit lower leave the player without a queue, so the truck
		// has not taken it up yet.
		Frames(10);
		Assert.Null(kid.GetComponent<FollowQ>());

		// Moved one unit up, the truck joins the queue, starts its startup sound, queues the honk
		// and switches on its sprite's scaling.
		go.transform.position = new Vector3(8, -12, 0);
		Frames(1);
		Assert.Single(kid.GetComponent<FollowQ>().followers);
		Assert.True(semi.startupAudio.audioSrc.isPlaying);
		Assert.Equal("honk", semi.honkAudio.audioSrc.clip.name);
		Assert.True(go.transform.Find("Sprite").GetComponent<SinScale>().enabled);
		// For ten frames it holds still; after 70 more its x scale is flipped and it has driven
		// toward the player past x = 2 on its looping idle.
		Frames(10);
		Assert.Equal(new Vector3(8, -12, 0), go.transform.position);
		Frames(70);
		Assert.True(go.transform.localScale.x < 0);
		Assert.True(go.transform.position.x < 2);
		Assert.Equal("truck_idle", engine.audioSrc.clip.name);
		Assert.True(engine.audioSrc.loop && engine.audioSrc.isPlaying);
	}

	[Fact]
	public void ChaserHuntsFreezesDuringSelectAndSendsTheCaughtPlayerAway()
	{
		Kid kid = Level.Kid(Vector3.zero);
		Chaser chaser = MakeChaser(new Vector3(6, 0.5f, 0));
		Transform face = chaser.transform.Find("Face");
		Frames(2);
		Assert.Single(kid.GetComponent<FollowQ>().followers);
		Assert.True(chaser.jackhammerAudio.isPlaying);

		// While every body sleeps, the chaser keeps its place and face scale and its jackhammer
		// stops; on waking, the face returns to full scale and it moves toward the player.
		Rigidbodies.SleepAll();
		Vector3 held = chaser.transform.position, heldFace = face.localScale;
		Frames(30);
		Assert.Equal(held, chaser.transform.position);
		Assert.Equal(heldFace, face.localScale);
		Assert.False(chaser.jackhammerAudio.isPlaying);
		Rigidbodies.WakeUpAll();
		Frames(30);
		Assert.Equal(Vector3.one, face.localScale);
		Assert.True(chaser.transform.position.x < held.x);
		// No scene change yet; after 200 more frames the caught player is sent to Hell's
		// ReturnPoint and is mid-transition.
		Assert.Equal("", SceneManager.GetActiveScene().name);

		Frames(200);
		Assert.Equal("Hell", SceneManager.GetActiveScene().name);
		Assert.Equal("ReturnPoint", TransferData.arriveAt);
		Assert.True(kid.inTransition);
	}

	[Fact]
	public void ChaserDiesInARepellant()
	{
		Kid kid = Level.Kid(Vector3.zero);
		Chaser chaser = MakeChaser(new Vector3(8, 0.5f, 0));
		// The repellant sits between the chaser at x = 8 and the player at x = 0, in its path.
		GameObject repellant = Level.Obj("Repellant", new Vector3(5, 0.5f, 0));
		repellant.AddComponent<Repellant>();
		Trigger(repellant, 1);
		repellant.SetActive(true);
		Frames(100);
		Assert.Empty(kid.GetComponent<FollowQ>().followers);
		// Within 100 frames the chaser has left the queue and its death clip plays; 100 frames
		// later its object is destroyed, with no scene change.
		Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.clip == chaser.deathClip && s.isPlaying);
		Frames(100);
		Assert.True(chaser == null);
		Assert.Equal("", SceneManager.GetActiveScene().name);
	}

	/// <summary>
	/// Adds RenderIfUnlocked before the MeshRenderer it governs; not inverts the check for the
	/// given painting.
	/// </summary>
	static MeshRenderer Render(PaintingProgress unlock, bool not)
	{
		GameObject go = new GameObject("RenderIfUnlocked");
		RenderIfUnlocked render = go.AddComponent<RenderIfUnlocked>();
		render.unlock = unlock;
		render.not = not;
		return go.AddComponent<MeshRenderer>();
	}

	[Fact]
	public void PaintingFollowsSavesItselfAndShowsWhatItUnlocks()
	{
		Kid kid = Level.Kid(Vector3.zero);
		Painting cat = Level.Painting("Cat", Vector3.up);
		Frames(2);
		FollowQ queue = kid.GetComponent<FollowQ>();
		Assert.Single(queue.followers);
		Assert.True(cat.GetComponent<AudioSource>().isPlaying);
		// A painting stays queued through StopFollowers, and it has written a save that loads with
		// the cat collected.
		kid.StopFollowers();
		Assert.Single(queue.followers);
		Assert.True(SaveLoad.Load());
		Assert.Equal(PaintingProgress.cat, Slot.current.paintingsCollected);

		MeshRenderer shown = Render(PaintingProgress.cat, false), hidden = Render(PaintingProgress.cat, true);
		MeshRenderer other = Render(PaintingProgress.cactus, false);
		// With the cat collected, the plain cat renderer shows, the inverted one and the cactus
		// one hide, and an original cat painting placed afterwards is destroyed within a frame.
		Painting original = Level.Painting("Cat", new Vector3(20, 1, 0));
		original.isOriginal = true;
		Frames(1);
		Assert.True(shown.enabled);
		Assert.False(hidden.enabled || other.enabled);
		Assert.True(original == null);
	}
}
