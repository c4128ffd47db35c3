/*
 * Tests creature and furniture scripts in a level built by hand. LevelTest assembles the pieces
 * from bare GameObjects: the kid with a camera, creatures with a body, reach trigger, HELLO sign
 * and collider child, audio players with generated clips, and inactive prefab templates. It also
 * fails any test whose frames logged an exception. CreatureTests then checks each creature's
 * behaviour: the denizen's greeting, the wife's hearts, the sunflower wilting, the bird nest
 * eating grubs, the fish reaching a river, the cat's squash, the goblin and wiseman jaws, the
 * floral beast's states, and the chomp sounds.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>What a level holds around its creatures and furniture: ground, the kid with its camera, sounds and prefabs.</summary>
public abstract class LevelTest : GameTest, IDisposable
{
	/// <summary>
	/// A single holder shared by every test as the inactive parent of all templates; it is created
	/// again whenever Unity's bool check finds it destroyed.
	/// </summary>
	static GameObject shelf;
	/// <summary>
	/// Messages containing "Exception" that were logged while this test ran; Dispose asserts that
	/// there are none.
	/// </summary>
	readonly System.Collections.Generic.List<string> errors = new System.Collections.Generic.List<string>();

	protected LevelTest()
	{
		// Subscribed per test instance and removed in Dispose, so one test's handler does not
		// collect messages logged in later tests.
		Debug.logged += Logged;
	}

	/// <summary>
	/// Any message containing "Exception" is recorded, and a null message is skipped.
	/// </summary>
	void Logged(string message) { if (message != null && message.Contains("Exception")) errors.Add(message); }

	/// <summary>A script that threw during the frames fails the test.</summary>
	public void Dispose()
	{
		Debug.logged -= Logged;
		// Asserting here fails the test after its body has run, even when all of its own asserts
		// passed.
		Assert.Empty(errors);
	}

	protected static Kid SpawnKid(Vector3 at)
	{
		// Each call adds another 60 by 60 floor with its top at y = 0.
		Surface(Vector3.down * 0.5f, new Vector3(60, 1, 60));
		UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Players/CameraPrefab"));
		return UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Players/KidPrefab"), at, Quaternion.identity).GetComponent<Kid>();
	}

	protected static GameObject Build(string name, Vector3 at, params Type[] types)
	{
		GameObject go = new GameObject(name);
		go.transform.position = at;
		foreach (Type t in types) go.AddComponent(t);
		return go;
	}

	protected static GameObject Child(GameObject parent, string name, params Type[] types)
	{
		GameObject go = Build(name, parent.transform.position, types);
		// With worldPositionStays true the child stays at the parent's position, which Build
		// already gave it, so its local position is zero.
		go.transform.SetParent(parent.transform, true);
		return go;
	}

	/// <summary>A prefab kept out of play, as an asset is: its clones come alive, it does not.</summary>
	protected static GameObject Prefab(string name, params Type[] types)
	{
		// Children of an inactive parent stay dormant and run no Awake or Start, while the clones
		// that Instantiate makes from them have no parent and come alive.
		if (!shelf) { shelf = new GameObject("Prefabs"); shelf.SetActive(false); }
		GameObject go = new GameObject(name);
		// With false the local values are kept, so the template sits at the holder's origin.
		go.transform.SetParent(shelf.transform, false);
		foreach (Type t in types) go.AddComponent(t);
		return go;
	}

	protected static AudioPlayer Sounds(GameObject go, params string[] clips)
	{
		go.AddComponent<AudioSource>();
		AudioPlayer player = go.AddComponent<AudioPlayer>();
		// Each clip has 22050 samples on one channel at 44100 Hz, so it lasts half a second.
		player.AddClips(clips.Select(c => AudioClip.Create(c, 22050, 1, 44100, false)).ToArray());
		return player;
	}

	/// <summary>A carryable creature: body, reach trigger, HELLO sign (unless told not) and its Collider child.</summary>
	protected static T Creature<T>(Vector3 at, bool hello = true) where T : Denizen
	{
		GameObject go = Build(typeof(T).Name, at, typeof(Rigidbody), typeof(Animator), typeof(SpriteRenderer));
		// Kinematic, so gravity does not move the creature; the fish test turns this off to let it
		// fall.
		go.GetComponent<Rigidbody>().isKinematic = true;
		Trigger(go, 3);
		if (hello) Child(go, "HELLO", typeof(SpriteRenderer));
		Child(go, "Collider", typeof(BoxCollider));
		T creature = go.AddComponent<T>();
		// Each creature gets its own inactive Thanks template, and Unity names the clones
		// "Thanks(Clone)", which is the name CreatureTests looks up.
		creature.thanksPrefab = Prefab("Thanks", typeof(SpriteRenderer), typeof(ThanksAndFarewell));
		return creature;
	}

	/// <summary>Runs frames until done holds (at most max); gives the frames run.</summary>
	protected static int Until(Func<bool> done, int max = 1200)
	{
		int n = 0;
		// The condition is checked before each frame, so a condition that already holds returns 0,
		// and hitting max returns max.
		for (; n < max && !done(); n++) Engine.Frame();
		return n;
	}

	/// <summary>Runs frames counting the sounds started on the player's source.</summary>
	protected static int Plays(AudioPlayer player, int frames, Action each = null)
	{
		int plays = 0;
		// A play counts when the source is playing at time 0, that is, when a sound has just
		// started; the optional per-frame action runs after the count.
		Watch(frames, () => { if (player.audioSrc.isPlaying && player.audioSrc.time == 0) plays++; each?.Invoke(); });
		return plays;
	}

	protected static void Watch(int frames, Action each)
	{
		// Each frame runs before the callback, so the callback sees the state after that frame.
		for (int i = 0; i < frames; i++) { Engine.Frame(); each(); }
	}

	protected static void Near(Vector3 expected, Vector3 actual, float within = 0.02f)
	{
		// Passes when the distance is at most within, which defaults to 0.02.
		Assert.True(Vector3.Distance(expected, actual) <= within, expected + " != " + actual);
	}
}

public class CreatureTests : LevelTest
{
	/// <summary>
	/// Returns the first active clone of a Thanks template found by its generated name, or null
	/// when there is none.
	/// </summary>
	static GameObject Thanks() { return GameObject.Find("Thanks(Clone)"); }

	[Fact]
	public void DenizenIsHappyAndSaysHelloOnlyWhileThePlayerIsNear()
	{
		Kid kid = SpawnKid(Vector3.zero);
		Denizen d = Creature<Denizen>(new Vector3(5, 0.5f, 0));
		// A second denizen without a HELLO sign stands at the same spot; the asserts look only at
		// d, but any exception it throws fails the test through Dispose.
		Creature<Denizen>(new Vector3(5, 0.5f, 0), false);
		Animator face = d.GetComponent<Animator>();
		SpriteRenderer hello = d.transform.Find("HELLO").GetComponent<SpriteRenderer>();
		// One unit away is near enough to make d happy with its sign shown; back at the origin,
		// five units away, both turn off.
		kid.transform.position = new Vector3(4, 0, 0);
		Frames(2);
		Assert.True(face.GetBool("isHappy") && hello.enabled);
		kid.transform.position = Vector3.zero;
		Frames(2);
		Assert.False(face.GetBool("isHappy") || hello.enabled);
	}

	[Fact]
	public void ACarriedDenizenKeepsItsQuietHappyMoodWhateverComesAndGoes()
	{
		Kid kid = SpawnKid(new Vector3(4, 0, 0));
		Denizen d = Creature<Denizen>(new Vector3(5, 0.5f, 0));
		Frames(2);
		Press();
		Assert.Same(d, kid.GetHeldObject());
		// A kinematic body on the Player layer passes the carried denizen and then leaves; the
		// denizen must stay happy with its sign hidden throughout.
		GameObject passer = Build("Passer", new Vector3(4, 1, 0), typeof(Rigidbody), typeof(BoxCollider));
		passer.layer = LayerMask.NameToLayer("Player");
		passer.GetComponent<Rigidbody>().isKinematic = true;
		Frames(2);
		passer.transform.position = Vector3.left * 20;
		Frames(2);
		Assert.True(d.GetComponent<Animator>().GetBool("isHappy"));
		Assert.False(d.transform.Find("HELLO").GetComponent<SpriteRenderer>().enabled);
	}

	static Wife MakeWife(Vector3 at)
	{
		Wife wife = Creature<Wife>(at);
		// The heart templates are tagged so that the test can count their live clones; little
		// hearts start with a moveRate of straight up.
		wife.lilHeartPrefab = Prefab("LilHeart", typeof(MoveAndDestroy), typeof(Wobble));
		wife.lilHeartPrefab.tag = "LilHeart";
		wife.lilHeartPrefab.GetComponent<MoveAndDestroy>().moveRate = Vector3.up;
		wife.bigHeartPrefab = Prefab("BigHeart", typeof(Rigidbody), typeof(BigHeart));
		wife.bigHeartPrefab.GetComponent<Rigidbody>().isKinematic = true;
		wife.gaspAudio = Sounds(Child(wife.gameObject, "Gasp"), "gasp");
		wife.shiverAudio = Sounds(Child(wife.gameObject, "Shiver"), "shiver_A", "shiver_B");
		return wife;
	}

	[Fact]
	public void WifeSendsLittleHeartsWhileGreetingThenGivesTheBigHeartAndOnlyShivers()
	{
		Kid kid = SpawnKid(new Vector3(4, 0, 0));
		Wife wife = MakeWife(new Vector3(5, 0.5f, 0));
		Frames(80);
		GameObject[] hearts = GameObject.FindGameObjectsWithTag("LilHeart");
		// After 80 frames of greeting, exactly two little hearts exist.
		Assert.Equal(2, hearts.Length);
		Press();
		Assert.IsType<BigHeart>(kid.GetHeldObject());
		// Once the big heart is handed over, the existing little hearts move at four times up. The
		// shiver sound is already playing, it starts at least once in 360 frames, and by then no
		// little hearts remain.
		Assert.Equal(Vector3.up * 4, hearts[0].GetComponent<MoveAndDestroy>().moveRate);
		Assert.True(wife.shiverAudio.audioSrc.isPlaying);
		Assert.True(Plays(wife.shiverAudio, 360) >= 1);
		Assert.Empty(GameObject.FindGameObjectsWithTag("LilHeart"));
	}

	[Fact]
	public void WifeGivesTheBigHeartOnceAndOnlyToEmptyHands()
	{
		Kid kid = SpawnKid(new Vector3(4, 0, 0));
		Wife wife = MakeWife(new Vector3(5, 0.5f, 0));
		Denizen held = Creature<Denizen>(new Vector3(4, 0.5f, 0));
		Frames(2);
		// With full hands the first Interact gives nothing. After the put-down, Interact hands a
		// BigHeart over within one frame. Once that heart is put down, a third Interact must not
		// give a second one.
		kid.PickupObject(held);
		wife.Interact(kid);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<BigHeart>());
		kid.PutDownPickUp(held, false);
		wife.Interact(kid);
		Frames(1);
		kid.PutDownPickUp(kid.GetHeldObject(), false);
		wife.Interact(kid);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<BigHeart>());
		Assert.Null(kid.GetHeldObject());
	}

	[Fact]
	public void AHeldSunflowerWiltsThenDiesDroppingThankingAndShrinkingAway()
	{
		Kid kid = SpawnKid(new Vector3(4, 0, 0));
		Sunflower flower = Creature<Sunflower>(new Vector3(5, 0.5f, 0));
		Frames(2);
		Press();
		// After 328 frames held, the flower's red channel is 0.625, its alpha 0.75, and its
		// animation runs at half speed.
		Frames(328);
		Color c = flower.GetComponent<SpriteRenderer>().color;
		Assert.Equal(0.625f, c.r, 2);
		Assert.Equal(0.75f, c.a, 2);
		Assert.Equal(0.5f, flower.GetComponent<Animator>().GetFloat("animSpeed"), 2);
		// About 280 to 320 more frames pass before it drops out of the kid's hands, a Thanks sign
		// appears, and 200 to 260 frames later it is destroyed.
		Assert.InRange(Until(() => kid.GetHeldObject() == null), 280, 320);
		Assert.NotNull(Thanks());
		Assert.InRange(Until(() => !flower), 200, 260);
	}

	[Fact]
	public void BirdNestEatsAFreeGrubAndSaysThanks()
	{
		BirdNest nest = Creature<BirdNest>(Vector3.zero);
		Grub grub = Creature<Grub>(Vector3.forward * 0.5f);
		// The Edible tag goes on the grub's Collider child, not on its root.
		grub.transform.Find("Collider").tag = "Edible";
		Frames(3);
		// A Thanks sign appears 4 units above the nest within 3 frames, only one exists 20 frames
		// later, and the grub is destroyed 20 to 40 frames after that.
		Near(Vector3.up * 4, Thanks().transform.position);
		Frames(20);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<ThanksAndFarewell>());
		Assert.InRange(Until(() => !grub), 20, 40);
	}

	[Fact]
	public void BirdNestLeavesACarriedGrubUntilItIsPutDown()
	{
		Kid kid = SpawnKid(Vector3.left * 3);
		BirdNest nest = Creature<BirdNest>(Vector3.up * 0.5f);
		Grub grub = Creature<Grub>(new Vector3(-3.5f, 0.5f, 0));
		grub.transform.Find("Collider").tag = "Edible";
		Frames(1);
		Press();
		kid.transform.position = Vector3.zero;
		Frames(30);
		// Carried over the nest for 30 frames, the grub stays valid; put down without a throw, it
		// stops being valid at once and a Thanks sign appears.
		Assert.True(grub.isValid);
		kid.throwOnDrop = false;
		Press();
		Assert.False(grub.isValid);
		Assert.NotNull(Thanks());
	}

	[Fact]
	public void AFishThanksWhenItTouchesARiver()
	{
		Fish fish = Creature<Fish>(Vector3.up * 4);
		// Made dynamic so that it falls from height 4 onto the river trigger, which must happen
		// within 120 frames and leave it in the Happy state.
		fish.GetComponent<Rigidbody>().isKinematic = false;
		GameObject river = Build("River", Vector3.zero);
		Trigger(river, 1).tag = "River";
		Assert.InRange(Until(() => Thanks() != null, 120), 10, 119);
		Assert.True(fish.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Happy"));
	}

	[Fact]
	public void CatSquashesAndStretchesOnEachInteractReplayingItsEffects()
	{
		Kid kid = SpawnKid(new Vector3(4, 0, 0));
		Cat cat = Creature<Cat>(new Vector3(5, 0.5f, 0));
		Frames(2);
		for (int i = 0; i < 2; i++)
		{
			// Tracks the lowest y scale and the widest x scale over 20 frames after each press,
			// expecting 0.8 and 1.2, then a return to 1; after both presses the cat carries
			// exactly two Effect components.
			float low = 1, wide = 1;
			Press();
			Watch(20, () => { low = Mathf.Min(low, cat.transform.localScale.y); wide = Mathf.Max(wide, cat.transform.localScale.x); });
			Assert.Equal(0.8f, low, 1);
			Assert.Equal(1.2f, wide, 1);
			Near(Vector3.one, cat.transform.localScale);
		}
		Assert.Equal(2, cat.GetComponents<Effect>().Length);
	}

	[Fact]
	public void GoblinEatsWithHeadAndJawThenVanishes()
	{
		GameObject g = Build("Goblin", Vector3.zero);
		// The goblin gets Head and Jaw children with MBehaviour. After 20 frames the jaw is near
		// −3 and wait lies between 0.1 and 0.9, and the goblin destroys its object within 100 to
		// 200 frames.
		Child(g, "Head", typeof(MBehaviour));
		Transform jaw = Child(g, "Jaw", typeof(MBehaviour)).transform;
		Goblin goblin = g.AddComponent<Goblin>();
		Frames(20);
		Assert.InRange(jaw.localPosition.y, -3.2f, -2.8f);
		Assert.InRange(goblin.wait, 0.1f, 0.9f);
		Assert.InRange(Until(() => !g, 300), 100, 200);
	}

	[Fact]
	public void WisemanDropsHisJawWithASoundAtRandomWaits()
	{
		GameObject w = Build("Wiseman", Vector3.zero);
		Child(w, "Head");
		// The wiseman's jaw is the child named Head_btmfbx. Over 180 frames its lowest y must be
		// exactly −1, and the sound must start between 2 and 20 times.
		Transform jaw = Child(w, "Head_btmfbx").transform;
		Wiseman man = w.AddComponent<Wiseman>();
		man.audioPlayer = Sounds(w, "wise_A", "wise_B");
		float lowest = 0;
		Assert.InRange(Plays(man.audioPlayer, 180, () => lowest = Mathf.Min(lowest, jaw.localPosition.y)), 2, 20);
		Assert.Equal(-1f, lowest, 3);
	}

	/// <summary>A beast with fangs, an iris, an outer notifier (sucking, idle) and a mouth (eating, chomping).</summary>
	static FloralBeast Beast()
	{
		GameObject b = Build("FloralBeast", Vector3.zero);
		Child(Child(b, "Fangs"), "Fang", typeof(Chomp_Fangs));
		Child(b, "Iris", typeof(Wobble));
		// Entering the outer notifier sets the beast to sucking and leaving it sets idle; entering
		// the mouth sets eating and leaving it sets chomping.
		GameObject mouth = Child(b, "NotifierMouth"), outer = Child(b, "NotifierOuter");
		Trigger(mouth, 2);
		Trigger(outer, 10);
		NotifyBeast m = mouth.AddComponent<NotifyBeast>(), o = outer.AddComponent<NotifyBeast>();
		FloralBeast beast = b.AddComponent<FloralBeast>();
		m.myBeast = o.myBeast = beast;
		m.enterState = BeastState.eating; m.exitState = BeastState.chomping;
		o.enterState = BeastState.sucking; o.exitState = BeastState.idle;
		return beast;
	}

	[Fact]
	public void FloralBeastOpensJittersAndDevoursADroppedBodyAloneThatNotifiersThenForget()
	{
		Kid kid = SpawnKid(Vector3.left * 20);
		FloralBeast beast = Beast();
		Transform fang = beast.transform.Find("Fangs/Fang");
		Denizen meal = Creature<Denizen>(new Vector3(4, 0.5f, 0)), spare = Creature<Denizen>(new Vector3(-10, 0.5f, 0));
		// Each denizen is picked up and put down once, so both count as dropped bodies.
		foreach (Denizen d in new[] { meal, spare }) { kid.PickupObject(d); kid.PutDownPickUp(d, false); }
		Frames(30);
		Assert.Equal(BeastState.sucking, beast.state);
		Assert.Equal(Vector3.right * 5, beast.transform.Find("Iris").GetComponent<Wobble>().magnitude);
		Assert.Equal(1f, fang.localPosition.y, 3);
		Assert.NotEqual(0f, fang.localPosition.z);
		// At x = 6 the meal is not in the mouth, so the state stays sucking; moved to the beast's
		// centre it sets eating.
		meal.transform.position = new Vector3(6, 0.5f, 0);
		Frames(2);
		Assert.Equal(BeastState.sucking, beast.state);
		meal.transform.position = Vector3.up * 0.5f;
		Frames(2);
		Assert.Equal(BeastState.eating, beast.state);
		Frames(32);
		Assert.True(meal.transform.localScale.x < 0.7f);
		// The meal shrinks below 0.7 and is destroyed; one frame later the beast is idle, and the
		// spare outside is untouched at full scale.
		Assert.InRange(Until(() => !meal, 60), 10, 59);
		Frames(1);
		Assert.Equal(BeastState.idle, beast.state);
		Assert.True(spare && spare.transform.localScale == Vector3.one);
	}

	[Fact]
	public void FloralBeastChompsWhenToldAndSendsThePlayerToHellInsteadOfEatingIt()
	{
		Kid kid = SpawnKid(Vector3.left * 20);
		FloralBeast beast = Beast();
		Frames(2);
		// Chomping widens the iris wobble to 10 along x and moves the fangs. The kid moved into
		// the mouth sends play to the Hell scene, arriving at "Death", and is not given a Devoured
		// component.
		beast.SetState(BeastState.chomping);
		Frames(10);
		Assert.Equal(Vector3.right * 10, beast.transform.Find("Iris").GetComponent<Wobble>().magnitude);
		Assert.NotEqual(0f, beast.transform.Find("Fangs/Fang").localPosition.z);
		kid.transform.position = Vector3.zero;
		Assert.InRange(Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Hell", 120), 1, 119);
		Assert.Equal("Death", TransferData.arriveAt);
		Assert.True(kid && kid.GetComponent<Devoured>() == null);
	}

	[Fact]
	public void ChompAndFangsSoundOncePerBite()
	{
		GameObject jaw = Build("Jaw", Vector3.zero);
		Chomp chomp = jaw.AddComponent<Chomp>();
		chomp.chompAudio = Sounds(jaw, "chomp_A", "chomp_B");
		GameObject fangObj = Build("Fang", Vector3.zero);
		Chomp_Fangs fang = fangObj.AddComponent<Chomp_Fangs>();
		fang.chompAudio = Sounds(fangObj, "chomp_A", "chomp_B");
		Frames(1);
		fang.SetState(Chomp.ChompState.chomping);
		int shut = 0, open = 0, fangPlays = 0;
		// wasShut starts true so that a jaw which begins shut is not counted as a bite. Each new
		// closing must match one start of the chomp sound, and each new fang opening one start of
		// the fang sound.
		bool wasShut = true, wasOpen = false;
		int plays = Plays(chomp.chompAudio, 240, () =>
		{
			bool s = jaw.transform.localPosition.y < 0.2f, o = fangObj.transform.localPosition.z > 0.2f;
			if (s && !wasShut) shut++;
			if (o && !wasOpen) open++;
			if (fang.chompAudio.audioSrc.isPlaying && fang.chompAudio.audioSrc.time == 0) fangPlays++;
			wasShut = s; wasOpen = o;
		});
		Assert.InRange(plays, 2, 100);
		Assert.Equal(shut, plays);
		Assert.InRange(fangPlays, 2, 100);
		Assert.Equal(open, fangPlays);
	}
}
