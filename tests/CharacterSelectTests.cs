/*
 * Tests the character-select ring. Characters unlocked in the current save slot appear as spheres
 * when SelectCharacter is pressed. The axis moves which sphere is active. Special then either
 * swaps in the chosen character, handing over the held item, camera, followers and frozen bodies,
 * or keeps the current one and releases them. The last test unlocks a character by touching an
 * UnlockSphere and reloads the save to check that the unlock was stored. The constructor lays down
 * a 60 by 60 floor for every test.
 */
using UnityEngine;
using Xunit;

public class CharacterSelectTests : GameTest
{
	public CharacterSelectTests()
	{
		Surface(new Vector3(0, -0.5f, 0), new Vector3(60, 1, 60));
	}

	/// <summary>
	/// Writes the unlock flags before the select state loads, spawns the kid and lets 40 frames
	/// pass before opening the ring, which then starts on sphere 0, as the first test shows.
	/// </summary>
	static Player Open(Unlocks unlocks)
	{
		Slot.current.unlockedCharacters = unlocks;
		CharacterSelect.Load(true);
		Player kid = CarryTests.Spawn("KidPrefab", Vector3.zero);
		Frames(40);
		Press("SelectCharacter", 1);
		return kid;
	}

	/// <summary>
	/// A sphere counts as active when its material's _Rate is exactly 1; FindIndex gives -1 when no
	/// sphere matches.
	/// </summary>
	static int ActiveSphere()
	{
		SelectSphere[] ring = Object.FindObjectsOfType<SelectSphere>();
		return System.Array.FindIndex(ring, s => s.GetComponent<Renderer>().material.GetFloat("_Rate") == 1);
	}

	[Fact]
	public void SelectTurnAndChooseHandsOverToTheChosenCharacter()
	{
		// The |= adds the duck to whatever the slot already holds, and the ring below shows three
		// spheres.
		Slot.current.unlockedCharacters |= Unlocks.duck;
		CharacterSelect.Load(true);
		Player kid = CarryTests.Spawn("KidPrefab", Vector3.zero);
		FollowQ followers = kid.gameObject.AddComponent<FollowQ>();
		Skeleton bone = CarryTests.MakePickup<Skeleton>(new Vector3(1, 0.5f, 0));
		// A weightless ball moving forward shows that opening the ring makes bodies kinematic, and
		// that choosing restores the flag and the same velocity.
		Rigidbody ball = Make<Rigidbody>(new Vector3(5, 3, 0), "Ball");
		ball.useGravity = false;
		ball.velocity = Vector3.forward;
		Frames(40);
		Press("Special");
		// These are the eye effects started by Special; after the swap each must already be gone,
		// so RemoveEffect returns false for all of them.
		Effect[] eyeEffects = kid.GetComponentsInChildren<Effect>();
		Assert.NotEmpty(eyeEffects);

		Press("SelectCharacter", 1);
		Assert.True(CharacterSelect.isShowing && CharacterSelect.isChoosing);
		Assert.Equal(3, Object.FindObjectsOfType<SelectSphere>().Length);
		Assert.Equal(0, ActiveSphere());
		Assert.True(ball.isKinematic);
		Press("SelectCharacter", -1);
		Assert.Equal(1, ActiveSphere());
		Press("Special");
		while (Player.GetPlayer() == kid) Frames(1);

		Player duck = Player.GetPlayer();
		Assert.IsType<Duck>(duck);
		Assert.Same(bone, duck.GetHeldObject());
		Assert.Same(duck.transform.Find("HoldTransform"), bone.transform.parent);
		Assert.Same(duck.transform, duck.cam.target);
		Assert.Same(followers.followers, duck.GetComponent<FollowQ>().followers);
		Assert.False(ball.isKinematic);
		Assert.Equal(Vector3.forward, ball.velocity);
		Assert.All(eyeEffects, e => Assert.False(EffectManager.RemoveEffect(e)));
	}

	[Fact]
	public void TheRingWrapsAroundBothWays()
	{
		Open(Unlocks.kid | Unlocks.duck | Unlocks.house);
		// A press of +1 moves from sphere 0 back to 2 and -1 moves forward from 2 to 0, so in a
		// three-sphere ring the index wraps both ways (0 − 1 → 2, 2 + 1 → 0).
		Press("SelectCharacter", 1);
		Assert.Equal(2, ActiveSphere());
		Press("SelectCharacter", -1);
		Assert.Equal(0, ActiveSphere());
	}

	[Fact]
	public void ChoosingTheCharacterInPlayKeepsItAndWakesBodies()
	{
		// With only kid and house unlocked, choosing sphere 0 keeps the same kid as player, and
		// the rigidbody that the open ring froze must be released.
		Player kid = Open(Unlocks.kid | Unlocks.house);
		Assert.True(kid.rig.isKinematic);
		Press("Special");
		Frames(60);
		Assert.Same(kid, Player.GetPlayer());
		Assert.False(CharacterSelect.isChoosing || CharacterSelect.isShowing);
		Assert.False(kid.rig.isKinematic);
	}

	[Fact]
	public void TouchingAnUnlockSphereSavesTheUnlockAndSwapsThePlayer()
	{
		CharacterSelect.Load(true);
		UnlockSphere sphere = Make<UnlockSphere>(new Vector3(3, 0.5f, 0));
		sphere.gameObject.AddComponent<SphereCollider>().isTrigger = true;
		sphere.unlock = Unlocks.duck;
		sphere.resourcePath = "Players/DuckPrefab";
		sphere.prefab = Resources.Load<GameObject>(sphere.resourcePath).GetComponent<Player>();
		Frames(40);
		Player kid = CarryTests.Spawn("KidPrefab", Vector3.zero);
		Frames(5);
		// Moving the kid into the trigger at x = 3 starts the swap; the sphere and the kid are
		// both destroyed, so Unity's bool check on them gives false.
		kid.transform.position = new Vector3(3, 0, 0);
		Frames(60);

		Assert.IsType<Duck>(Player.GetPlayer());
		Assert.False(sphere);
		Assert.False(kid);
		Assert.Contains(CharacterSelect.unlockedPlayers, p => p is Duck);
		// A fresh Slot shows that SaveLoad wrote the unlock to the save and did not only keep it
		// in memory.
		Slot.current = new Slot();
		Assert.True(SaveLoad.Load());
		Assert.Equal(Unlocks.kid | Unlocks.duck | Unlocks.house, Slot.current.unlockedCharacters);
	}
}
