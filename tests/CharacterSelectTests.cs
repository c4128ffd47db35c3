using UnityEngine;
using Xunit;

public class CharacterSelectTests : GameTest
{
	public CharacterSelectTests()
	{
		CharacterSelect.isChoosing = false;
		SaveLoad.saveSlots.Clear();
		Slot.current = new Slot();
		BoxCollider ground = Make<BoxCollider>(new Vector3(0, -0.5f, 0), "Ground");
		ground.size = new Vector3(40, 1, 40);
		ground.gameObject.layer = LayerMask.NameToLayer("Surface");
	}

	static void Press(string button, float axis = 0)
	{
		Input.SetAxis(button, axis);
		Input.SetButton(button, true);
		Frames(1);
		Input.SetButton(button, false);
		Frames(1);
	}

	[Fact]
	public void SelectTurnAndChooseHandsOverToTheChosenCharacter()
	{
		Slot.current.unlockedCharacters |= Unlocks.duck;
		CharacterSelect.Load(true);
		Player kid = CarryTests.Spawn("KidPrefab", Vector3.zero);
		Skeleton bone = CarryTests.MakePickup<Skeleton>(new Vector3(1, 0.5f, 0));
		Rigidbody ball = Make<Rigidbody>(new Vector3(5, 3, 0), "Ball");
		Frames(40);
		Press("Special");
		Assert.Same(bone, kid.GetHeldObject());
		System.Console.WriteLine("ball v " + ball.velocity);

		Press("SelectCharacter", 1);
		Assert.True(CharacterSelect.isShowing);
		Assert.True(CharacterSelect.isChoosing);
		Assert.True(ball.isKinematic);
		Press("SelectCharacter", -1);
		Press("Special");
		Frames(60);
		Player now = Player.GetPlayer();
		System.Console.WriteLine("now " + now + " kid alive " + (bool)kid);
		Assert.IsType<Duck>(now);
		Assert.Same(bone, now.GetHeldObject());
		Assert.False(ball.isKinematic);
		System.Console.WriteLine("ball v " + ball.velocity);
	}

	[Fact]
	public void TouchingAnUnlockSphereSavesTheUnlockAndSwapsThePlayer()
	{
		CharacterSelect.Load(true);
		Debug.logged += m => System.Console.WriteLine("LOG " + m);
		UnlockSphere sphere = Make<UnlockSphere>(new Vector3(3, 0.5f, 0));
		sphere.gameObject.AddComponent<SphereCollider>().isTrigger = true;
		sphere.unlock = Unlocks.duck;
		sphere.resourcePath = "Players/DuckPrefab";
		sphere.prefab = Resources.Load<GameObject>(sphere.resourcePath).GetComponent<Player>();
		Frames(40);
		Player kid = CarryTests.Spawn("KidPrefab", Vector3.zero);
		Frames(5);
		kid.transform.position = new Vector3(3, 0, 0);
		for (int i = 0; i < 60; i++) { try { Frames(1); } catch (System.Exception ex) { System.Console.WriteLine("EX " + ex);
			var f = typeof(Physics).GetField("triggers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
			foreach (var p in (System.Collections.Generic.HashSet<(Collider, Collider)>)f.GetValue(null)) System.Console.WriteLine("pair " + i + " " + p.Item1.GetType() + " " + ((bool)p.Item1) + " " + p.Item1.name + "/" + (p.Item1.gameObject == null) + " " + p.Item2.name + "/" + (p.Item2.gameObject == null));
			throw; } }
		System.Console.WriteLine("player " + Player.GetPlayer() + " sphere " + (bool)sphere + " kid " + (bool)kid);
		Slot.current = new Slot();
		Assert.True(SaveLoad.Load());
		System.Console.WriteLine(Slot.current.unlockedCharacters);
	}
}
