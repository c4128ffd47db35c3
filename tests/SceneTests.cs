/*
 * Builds small scenes in code and checks menus, spawning, doors, teleports, return heights, app
 * keys and scene-timed rotation. Each scene is registered by name with a builder, loaded, and
 * stepped one frame. Transfer data, save slots and the current slot are static, so the constructor
 * clears them before each test; otherwise a player or arrival door left over from another test
 * would leak in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SceneTests : GameTest
{
	public SceneTests()
	{
		TransferData.transferPlayer = null;
		TransferData.arriveAt = string.Empty;
		SaveLoad.saveSlots = new List<Slot>();
		Slot.current = new Slot();
	}

	static void Load(string scene, Action build)
	{
		SceneManager.Register(scene, build);
		SceneManager.LoadScene(scene);
		Engine.Frame();
	}

	static void Ground() { Surface(Vector3.down * 0.5f, new Vector3(200, 1, 40)); }

	/// <summary>What a level holds: ground, the initializer and a spawner of the kid and its camera.</summary>
	static SceneInitializer Level(Vector3 spawnAt)
	{
		Ground();
		PlayerSpawner spawner = Spawner("KidPrefab", spawnAt);
		spawner.cameraOffset = new Vector3(0, 4, -12);
		spawner.cameraEuler = new Vector3(15, 0, 0);
		return Make<SceneInitializer>(Vector3.zero);
	}

	static T Door<T>(Vector3 at, string name, string toScene = "", string toDoor = "") where T : Door
	{
		T door = Make<T>(at, name);
		door.connectToScene = toScene;
		door.connectToDoor = toDoor;
		return door;
	}

	/// <summary>
	/// A button's highlight is read from the sprite of its child named color.
	/// </summary>
	static SpriteRenderer Fill(Button b) { return b.transform.FindChild("color").GetComponent<SpriteRenderer>(); }

	static T MenuButton<T>(Transform ring, float y) where T : Button
	{
		// Buttons are placed on the ring at ±2 in y; a half turn of the ring brings the other
		// button to the top.
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.parent = ring;
		go.transform.localPosition = Vector3.up * y;
		new GameObject("outline").AddComponent<SpriteRenderer>().transform.parent = go.transform;
		new GameObject("color").AddComponent<SpriteRenderer>().transform.parent = go.transform;
		return go.AddComponent<T>();
	}

	/// <summary>The title scene: the save loader and the ring of a start and a restart button with a key.</summary>
	static void MenuScene()
	{
		Make<LoadOnStart>(Vector3.zero);
		GameObject ring = new GameObject("Menu");
		MenuButton<StartButton>(ring.transform, 2).isStartButton = true;
		MenuButton<RestartButton>(ring.transform, -2);
		Key key = Make<Key>(Vector3.zero);
		AudioPlayer cycle = Make<AudioSource>(Vector3.zero, "Cycle").gameObject.AddComponent<AudioPlayer>();
		// The cycle player needs at least one clip to play while the ring turns.
		cycle.clips.Add(AudioClip.Create("cycle_A", 4410, 1, 44100, false));
		Menu menu = ring.AddComponent<Menu>();
		menu.keys.Add(key);
		menu.cycleAudio = cycle;
		menu.selectAudio = Make<AudioSource>(Vector3.zero, "Select");
	}

	static Slot SavedProgress()
	{
		// Progress beyond the defaults (duck, all goo altar flags) lets the tests tell a plain
		// load from a restart.
		Slot.current = new Slot { unlockedCharacters = Unlocks.kid | Unlocks.duck | Unlocks.house, gooAltarProgress = GooAltarProgress.all };
		SaveLoad.Save();
		return Slot.current;
	}

	[Fact]
	public void MenuStartsTheGameFromTheStartButton()
	{
		SavedProgress();
		Load("menu", MenuScene);
		Frames(2);
		// After two frames the start button is the selected one and is lit yellow.
		Assert.Equal(Color.yellow, Fill(UnityEngine.Object.FindObjectOfType<StartButton>()).color);
		Press("Special");
		Assert.Equal("cabin", SceneManager.GetActiveScene().name);
		// Starting loads the saved slot, so the goo altar progress comes back.
		Assert.Equal(GooAltarProgress.all, Slot.current.gooAltarProgress);
	}

	[Fact]
	public void SelectTurnsTheRingAndRestartResetsTheSaveBeforeLoading()
	{
		SavedProgress();
		Load("menu", MenuScene);
		Frames(2);
		Menu menu = UnityEngine.Object.FindObjectOfType<Menu>();
		Key key = UnityEngine.Object.FindObjectOfType<Key>();
		Press("SelectCharacter", 1);
		Frames(5);
		// While the ring turns, the key shrinks to nothing and the start button loses its
		// highlight; once the turn ends, the key is back at full size.
		Assert.Equal(0f, key.transform.localScale.x, 2);
		Assert.Equal(Color.white, Fill(UnityEngine.Object.FindObjectOfType<StartButton>()).color);
		Frames(60);
		Assert.Equal(180f, menu.transform.eulerAngles.z, 1);
		// The select sound started once, 45 degrees short, not again on each frame of the rest.
		Assert.True(menu.selectAudio.time > 0.4f);
		Assert.Equal(Color.yellow, Fill(UnityEngine.Object.FindObjectOfType<RestartButton>()).color);
		Assert.Equal(1f, key.transform.localScale.x, 2);

		Press("Special");
		Assert.Equal("cabin", SceneManager.GetActiveScene().name);
		// The restarted save was written before cabin loaded and holds only the defaults.
		Assert.True(SaveLoad.Load());
		Assert.Equal(Unlocks.kid | Unlocks.house, Slot.current.unlockedCharacters);
		Assert.Equal(GooAltarProgress.none, Slot.current.gooAltarProgress);
	}

	[Fact]
	public void SceneLoadSpawnsTheKidAndOneCameraWithTheSkyAndACollectedPainting()
	{
		// The collected painting must be saved before the scene loads for the painting to appear
		// as a follower.
		Slot.current.paintingsCollected = PaintingProgress.cat;
		SaveLoad.Save();
		SceneInitializer init = null;
		// An extra editor camera is made so the test can show that only the player camera is left
		// after a frame.
		Load("level", () => { init = Level(new Vector3(3, 1, 0)); Make<Camera>(Vector3.zero, "EditorCamera"); });
		Kid kid = Assert.Single(UnityEngine.Object.FindObjectsOfType<Kid>());
		Assert.Equal(new Vector3(3, 1, 0), kid.transform.position);
		Frames(1);
		Camera cam = Assert.Single(UnityEngine.Object.FindObjectsOfType<Camera>());
		PlayerCamera pc = cam.GetComponent<PlayerCamera>();
		Assert.Equal(kid.transform, pc.target);
		Assert.Equal(new Vector3(0, 4, -12), pc.offset);
		Assert.Equal(15f, cam.transform.eulerAngles.x, 3);
		Assert.Equal(init.skyColor, cam.backgroundColor);
		Painting painting = UnityEngine.Object.FindObjectOfType<Painting>();
		Assert.Contains(painting, kid.GetComponent<FollowQ>().followers);
	}

	[Fact]
	public void OldManTransferredIntoAKidAreaBecomesTheKid()
	{
		Load("porch", () => Ground());
		Instantiate(Resources.Load<GameObject>("Players/CameraPrefab"));
		Player oldMan = Instantiate(Resources.Load<GameObject>("Players/OldFellaPrefab")).GetComponent<Player>();
		Frames(1);
		SceneManager.Register("yard", () => { Level(Vector3.zero); Door<Door>(new Vector3(6, 2, 0), "Gate"); });
		global::Door.Teleport(oldMan, "yard", "Gate");
		Frames(2);

		Player player = Assert.Single(UnityEngine.Object.FindObjectsOfType<Player>());
		Assert.IsType<Kid>(player);
		Assert.Equal(6f, player.transform.position.x, 2);
		Assert.Equal(player.transform, UnityEngine.Object.FindObjectOfType<PlayerCamera>().target);
	}

	static GameObject Instantiate(GameObject prefab) { return (GameObject)UnityEngine.Object.Instantiate(prefab); }

	[Fact]
	public void DoorsTakeThePlayerToTheNamedDoorHereOrInTheNextScene()
	{
		Door exit = null;
		Load("room", () => { Level(Vector3.zero); exit = Door<Door>(new Vector3(3, 1, 0), "Exit", "yard", "Gate"); });
		Kid kid = UnityEngine.Object.FindObjectOfType<Kid>();
		SceneManager.Register("yard", () => { Level(Vector3.zero); Door<Door>(new Vector3(9, 1, 0), "Gate2"); Door<Door>(new Vector3(6, 2, 0), "Gate"); Door<Door>(new Vector3(-5, 2, 0), "Shed"); });
		// Interacting with a door that names another scene loads it and keeps the same kid. The
		// kid is placed at Gate, not Gate2, so names match exactly, and it lands half a unit below
		// the door's y.
		exit.Interact(kid);
		Engine.Frame();
		Assert.Equal("yard", SceneManager.GetActiveScene().name);
		Assert.Same(kid, Assert.Single(UnityEngine.Object.FindObjectsOfType<Player>()));
		Assert.Equal(new Vector3(6, 1.5f, 0), kid.transform.position);

		GameObject ground = GameObject.Find("Ground");
		// Teleporting inside the active scene moves the player at once without reloading, so the
		// ground object survives the next frame.
		global::Door.Teleport(kid, "yard", "Shed");
		Assert.Equal(new Vector3(-5, 1.5f, 0), kid.transform.position);
		Engine.Frame();
		Assert.True(ground);
	}

	[Fact]
	public void RandomSpawnPicksADoorWhoseNameHoldsTheArrival()
	{
		Load("room", () => Level(Vector3.zero));
		Kid kid = UnityEngine.Object.FindObjectOfType<Kid>();
		SceneManager.Register("maze", () => { Level(Vector3.zero).randomSpawn = true; Door<Door>(new Vector3(-8, 1, 0), "Exit"); Door<Door>(new Vector3(4, 1, 0), "Hole A"); Door<Door>(new Vector3(8, 1, 0), "Hole B"); });
		// With random spawn on, the arrival name is matched as part of a door name, so only the
		// two Hole doors can be chosen.
		global::Door.Teleport(kid, "maze", "Hole");
		Engine.Frame();
		Assert.Contains(kid.transform.position.x, new[] { 4f, 8f });
	}

	[Fact]
	public void TeleporterFadesOutTravelsAndFadesBackBeforeGivingControlBack()
	{
		Load("room", () =>
		{
			Level(Vector3.zero);
			Door<Teleporter>(new Vector3(5, 1, 0), "Portal", "far", "Landing").gameObject.AddComponent<BoxCollider>().isTrigger = true;
		});
		SceneManager.Register("far", () => { Level(Vector3.zero); Door<Door>(new Vector3(20, 1.5f, 0), "Landing"); });
		// Seventy frames let the level's opening fade clear to alpha 0 before the kid is moved.
		Frames(70);
		Kid kid = UnityEngine.Object.FindObjectOfType<Kid>();
		Image fade = UnityEngine.Object.FindObjectOfType<CanvasFade>().fade.GetComponent<Image>();
		Assert.Equal(0f, fade.color.a);

		// Moving into the portal's trigger starts the fade. Six frames later it is about halfway
		// and the scene has not changed.
		kid.transform.position = new Vector3(5, 0, 0);
		Frames(6);
		Assert.True(kid.inTransition);
		Assert.InRange(fade.color.a, 0.3f, 0.7f);
		Assert.Equal("room", SceneManager.GetActiveScene().name);
		// The scene changes once the fade is full; it then stays black before clearing over the
		// next 16 frames, and only then is control returned.
		Frames(7);
		Assert.Equal("far", SceneManager.GetActiveScene().name);
		Assert.Equal(20f, kid.transform.position.x, 2);
		Assert.Equal(1f, fade.color.a);
		Assert.True(kid.inTransition);
		Frames(16);
		Assert.Equal(0f, fade.color.a);
		Assert.False(kid.inTransition);
	}

	[Fact]
	public void TeleportSpecialSpawnsItsObjectAndLaunchesThePlayer()
	{
		Load("room", () => Level(Vector3.zero));
		Kid kid = UnityEngine.Object.FindObjectOfType<Kid>();
		SceneManager.Register("sky", () =>
		{
			Level(Vector3.zero);
			TeleportSpecial chute = Door<TeleportSpecial>(new Vector3(2, 3, 0), "Chute");
			chute.specialObject = Make<Light>(new Vector3(50, 0, 0), "Spark").gameObject;
			chute.useForce = true;
			chute.force = new Vector3(4, 6, 0);
		});
		global::Door.Teleport(kid, "sky", "Chute");
		Engine.Frame();
		// The launch force is applied as the velocity. The kid is placed half a unit below the
		// chute, and the special object appears one unit above it.
		Assert.Equal(new Vector3(4, 6, 0), kid.rig.velocity);
		Assert.Equal(new Vector3(2, 2.5f, 0), kid.transform.position);
		Assert.Equal(new Vector3(2, 4, 0), GameObject.Find("Spark(Clone)").transform.position);
	}

	[Fact]
	public void FallingBelowAReturnHeightSendsThePlayerBack()
	{
		Load("cliff", () => { Level(Vector3.zero); Make<ReturnHeight>(Vector3.down * 10); });
		SceneManager.Register("cabin", () => { Level(Vector3.zero); Door<Door>(new Vector3(-3, 1.5f, 0), "ReturnPoint"); });
		Frames(70);
		Kid kid = UnityEngine.Object.FindObjectOfType<Kid>();
		// Dropping far below the height marker at −10 sends the kid to cabin's ReturnPoint door.
		kid.transform.position = new Vector3(0, -30, 0);
		Frames(14);
		Assert.Equal("cabin", SceneManager.GetActiveScene().name);
		Assert.Equal(-3f, kid.transform.position.x, 2);
	}

	[Fact]
	public void CtrlGSendsThePlayerToTheGrid()
	{
		Load("road", () => { Level(Vector3.zero); Make<AppInput>(Vector3.zero); });
		SceneManager.Register("grid", () => { Level(Vector3.zero); Door<Door>(new Vector3(7, 1.5f, 0), "FromRoad"); });
		// Holding both keys for one frame is enough to switch scenes and place the player at
		// FromRoad.
		Input.SetKey(KeyCode.LeftControl, true);
		Input.SetKey(KeyCode.G, true);
		Engine.Frame();
		Assert.Equal("grid", SceneManager.GetActiveScene().name);
		Assert.Equal(7f, Player.GetPlayer().transform.position.x, 2);
	}

	[Fact]
	public void EscapeUnlocksTheCursorThenLeavesFullscreenOrQuitsAndAClickLocksIt()
	{
		Make<AppInput>(Vector3.zero);
		// The first Cancel leaves the screen windowed without asking to quit.
		Press("Cancel");
		Assert.False(Screen.fullScreen);
		Assert.False(Application.quitRequested);

		// A click locks the cursor. Cancel then unlocks it, and only a further Cancel with the
		// cursor already free requests quit.
		Input.SetMouseButton(0, true);
		Engine.Frame();
		Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
		Input.SetMouseButton(0, false);
		Press("Cancel");
		Assert.Equal(CursorLockMode.None, Cursor.lockState);
		Assert.False(Application.quitRequested);
		Press("Cancel");
		Assert.True(Application.quitRequested);
	}

	static Rigidbody Boat()
	{
		Rigidbody body = Make<Rigidbody>(Vector3.zero, "Boat");
		body.useGravity = false;
		RotateRigidbody turn = body.gameObject.AddComponent<RotateRigidbody>();
		turn.rotateRate = 30;
		turn.spinRate = 60;
		return body;
	}

	[Fact]
	public void RotateRigidbodyTurnsItsBodyOnceASceneHasLoadedOrWhenMadeLater()
	{
		Rigidbody body = null;
		Load("harbour", () => body = Boat());
		Frames(30);
		// A boat built during scene load and one made after it both turn 45 degrees in 30 frames.
		Assert.Equal(45f, body.transform.eulerAngles.y, 1);
		body = Boat();
		Frames(30);
		Assert.Equal(45f, body.transform.eulerAngles.y, 1);
	}
}
