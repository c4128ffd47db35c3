using UnityEngine;
using UnityEngine.SceneManagement;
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
	public void ExploreWalk(string name)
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

	static void Press(string button) { Input.SetButton(button, true); Frames(1); Input.SetButton(button, false); Frames(1); }

	static Pickup Item(Vector3 at)
	{
		Pickup pu = Make<Pickup>(at, "Item");
		BoxCollider reach = pu.gameObject.AddComponent<BoxCollider>();
		reach.isTrigger = true;
		reach.size = Vector3.one * 3;
		return pu;
	}

	[Fact]
	public void ExploreKid()
	{
		Kid kid = (Kid)Spawn("KidPrefab", Vector3.zero);
		Pickup pu = Item(new Vector3(1, 0.5f, 0));
		Frames(10);
		Press("Special");
		Transform eye = kid.transform.Find("Eye/EyeSprite");
		Frames(30);
		System.Console.WriteLine("held " + kid.GetHeldObject() + " us " + kid.usingSpecial + " eye " + eye.localScale + " pu " + pu.transform.position);
		Press("Special");
		Frames(30);
		System.Console.WriteLine("held " + kid.GetHeldObject() + " us " + kid.usingSpecial + " eye " + eye.localScale + " pu " + pu.transform.position + " parent " + pu.transform.parent);
		for (int i = 0; i < 12; i++) { Frames(60); System.Console.WriteLine(" t " + Time.time + " anim " + kid.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Wave") + "/" + kid.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Glitch") + " waving " + kid.GetComponentInChildren<Animator>().GetBool("Waving") + " wave " + kid.waveAudio.isPlaying + " vol " + kid.waveAudio.volume); }
	}

	[Fact]
	public void ExploreDuck()
	{
		Duck duck = (Duck)Spawn("DuckPrefab", Vector3.zero);
		Frames(60);
		Input.SetAxis("Horizontal", 1);
		Frames(30);
		Input.SetButton("Special", true);
		Frames(1);
		System.Console.WriteLine("drag " + duck.rig.drag + " us " + duck.usingSpecial + " slip " + duck.slipSusceptible + " v " + duck.rig.velocity + " onG " + duck.onGround);
		Frames(60);
		System.Console.WriteLine("drag " + duck.rig.drag + " v " + duck.rig.velocity + " onG " + duck.onGround);
		Input.SetButton("Special", false);
		Frames(1);
		System.Console.WriteLine("rel drag " + duck.rig.drag + " v " + duck.rig.velocity + " onG " + duck.onGround + " y " + duck.transform.position.y + " quack " + duck.quackAudio.audioSrc.isPlaying + " body " + duck.body.localScale);
		Frames(10);
		System.Console.WriteLine("y " + duck.transform.position.y + " body " + duck.body.localScale);
		Frames(60);
		System.Console.WriteLine("y " + duck.transform.position.y + " onG " + duck.onGround + " sc " + duck.transform.localScale);
	}

	[Fact]
	public void ExploreOld()
	{
		OldFella old = (OldFella)Spawn("OldFellaPrefab", Vector3.zero);
		Pickup pu = Item(new Vector3(1, 0.5f, 0));
		Frames(10);
		Press("Special");
		Frames(30);
		System.Console.WriteLine("held " + old.GetHeldObject() + " us " + old.usingSpecial + " holding " + old.GetComponentInChildren<Animator>().GetBool("holdingSomething") + " pickup " + old.pickupAudio.audioSrc.isPlaying);
		Press("Special");
		System.Console.WriteLine("held " + old.GetHeldObject() + " us " + old.usingSpecial + " putdown " + old.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("PutDown"));
		Input.SetAxis("Horizontal", 1);
		for (int i = 0; i < 6; i++) { Frames(5); System.Console.WriteLine(" head " + old.transform.Find("LeftFoot/RightFoot/Body/Head").localPosition + " lf " + old.transform.Find("LeftFoot").localEulerAngles + " step " + old.footstepAudio.audioSrc.isPlaying); }
		Input.SetAxis("SelectCharacter", 1);
		Press("SelectCharacter");
		System.Console.WriteLine("fail " + old.failAudio.isPlaying + " sel " + CharacterSelect.isShowing);
	}

	[Fact]
	public void ExploreRollie()
	{
		Rollie r = (Rollie)Spawn("SpheroidPrefab", Vector3.zero);
		Frames(30);
		Input.SetButton("Special", true);
		for (int i = 0; i < 8; i++) { Frames(10); System.Console.WriteLine(" y " + r.transform.position.y + " grav " + r.rig.useGravity + " onG " + r.onGround + " rings " + System.Linq.Enumerable.Count(Object.FindObjectsOfType<HoverRing>(), h => h.GetComponent<SpriteRenderer>().enabled)); }
		Input.SetButton("Special", false);
		for (int i = 0; i < 8; i++) { Frames(10); System.Console.WriteLine(" y " + r.transform.position.y + " grav " + r.rig.useGravity + " onG " + r.onGround + " piv " + r.transform.Find("Body/BodyPivot").localPosition); }
	}

	[Fact]
	public void ExploreLanterna()
	{
		Lanterna l = (Lanterna)Spawn("LanternaPrefab", Vector3.zero);
		Transform rep = l.transform.Find("Body/BodyRoot/LanternBody/LanternGlass/RepelTransform/Repellant");
		Frames(30);
		System.Console.WriteLine("us " + l.usingSpecial + " light " + rep.GetComponent<Light>().enabled + " rep " + rep.GetComponent<Repellant>().enabled + " scale " + rep.parent.localScale);
		Press("Special");
		System.Console.WriteLine("us " + l.usingSpecial + " light " + rep.GetComponent<Light>().enabled + " scale " + rep.parent.localScale);
		Frames(30);
		System.Console.WriteLine("us " + l.usingSpecial + " light " + rep.GetComponent<Light>().enabled + " halo " + ((Behaviour)rep.GetComponent("Halo")).enabled + " scale " + rep.parent.localScale);
		Press("Special");
		Frames(30);
		System.Console.WriteLine("us " + l.usingSpecial + " light " + rep.GetComponent<Light>().enabled + " scale " + rep.parent.localScale);
	}

	[Fact]
	public void ExploreHouse()
	{
		SceneManager.Register("cabin", () => {
			BoxCollider g = Make<BoxCollider>(new Vector3(0, -0.5f, 0), "Ground");
			g.size = new Vector3(100, 1, 100);
			g.gameObject.layer = LayerMask.NameToLayer("Surface");
			Make<SceneInitializer>(Vector3.zero);
			PlayerSpawner sp = Make<PlayerSpawner>(Vector3.up);
			sp.cameraOffset = new Vector3(0, 4, -12);
			Make<Door>(new Vector3(-4, 1.5f, 0), "ReturnPoint");
		});
		Cabin c = (Cabin)Spawn("HousePrefab", new Vector3(5, 0, 0));
		Transform vortex = c.transform.Find("Body/Vortex");
		Frames(30);
		Press("Special");
		for (int i = 0; i < 60; i++) { Frames(5); System.Console.WriteLine(" t " + Time.time + " scene " + SceneManager.GetActiveScene().name + " pos " + c.transform.position + " vortex " + vortex.position + " cam " + c.cam.transform.position + " tr " + c.inTransition + " us " + c.usingSpecial + " door " + c.transform.Find("Body/Door").localEulerAngles); }
		Press("Special");
		for (int i = 0; i < 10; i++) { Frames(5); System.Console.WriteLine(" t " + Time.time + " scene " + SceneManager.GetActiveScene().name + " pos " + c.transform.position + " vortex " + vortex.localPosition + " rend " + vortex.GetComponentInChildren<MeshRenderer>().enabled + " tr " + c.inTransition + " us " + c.usingSpecial + " door " + c.transform.Find("Body/Door").localEulerAngles); }
	}
}
