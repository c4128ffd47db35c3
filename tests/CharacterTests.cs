using UnityEngine;
using Xunit;

public class CharacterTests : GameTest
{
	public CharacterTests()
	{
		CharacterSelect.isChoosing = false;
		BoxCollider ground = Make<BoxCollider>(new Vector3(0, -0.5f, 0), "Ground");
		ground.size = new Vector3(100, 1, 100);
		ground.gameObject.layer = LayerMask.NameToLayer("Surface");
	}

	static Player Spawn(string prefab, Vector3 at)
	{
		PlayerSpawner spawner = Make<PlayerSpawner>(at);
		spawner.playerPrefab = Resources.Load<GameObject>("Players/" + prefab).GetComponent<Player>();
		spawner.cameraPrefab = Resources.Load<GameObject>("Players/CameraPrefab").GetComponent<PlayerCamera>();
		spawner.cameraOffset = new Vector3(0, 4, -10);
		spawner.Spawn();
		return Player.GetPlayer();
	}

	[Theory]
	[InlineData("KidPrefab")]
	[InlineData("DuckPrefab")]
	[InlineData("OldFellaPrefab")]
	[InlineData("SpheroidPrefab")]
	[InlineData("LanternaPrefab")]
	[InlineData("HousePrefab")]
	public void Explore(string name)
	{
		Player p = Spawn(name, new Vector3(0, 2, 0));
		System.Console.WriteLine(name + " spawned " + p.transform.position + " cam " + p.cam);
		for (int i = 0; i < 60; i++) { Engine.Frame(); if (i % 10 == 0) System.Console.WriteLine(" f" + i + " " + p.transform.position + " onG " + p.onGround + " v " + p.rig.velocity); }
		Input.SetAxis("Horizontal", 1f);
		Frames(60);
		System.Console.WriteLine(" after H " + p.transform.position + " v " + p.rig.velocity + " onG " + p.onGround + " bodyScale " + p.body.localScale + " rot " + p.transform.eulerAngles + " cam " + p.cam.transform.position);
		Input.SetAxis("Horizontal", 0f);
		Input.SetAxis("Vertical", 1f);
		Frames(60);
		System.Console.WriteLine(" after V " + p.transform.position + " v " + p.rig.velocity + " onG " + p.onGround + " cam " + p.cam.transform.position);
		Input.SetAxis("Vertical", 0f);
		Frames(60);
		System.Console.WriteLine(" after stop " + p.transform.position + " v " + p.rig.velocity);
		Transform sh = p.transform.Find("Shadow");
		if (sh != null) System.Console.WriteLine(" shadow " + sh.position);
	}
}
