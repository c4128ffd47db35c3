/*
 * Drives the game from standard input. It registers builders for the menu, cabin and grid scenes,
 * queues the menu and runs one frame so the menu gets built, then reads one line per step. Each
 * line names the inputs to hold and may end in *N to repeat them for N frames. Hold re-applies
 * those inputs before every Engine.Frame call, and after the line's frames Status prints a
 * one-line report. Reading stops at end of stream or once the application asks to quit.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The engine host's part: the three scenes, the frame loop and the input, one stdin line a frame.
/// </summary>
public static class Program
{
	public static void Main()
	{
		SceneManager.Register("menu", BuildMenu);
		// The cabin and grid scenes differ only in the name of the door object.
		SceneManager.Register("cabin", () => BuildGround("ReturnPoint"));
		SceneManager.Register("grid", () => BuildGround("FromRoad"));
		SceneManager.LoadScene("menu");
		// LoadScene only queues the name, and this frame's end builds the menu, so the first input
		// line meets a menu that already exists; its Start calls run at the beginning of the next
		// frame.
		Engine.Frame();

		string[] last = new string[0];
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			int frames = 1;
			// A trailing *N sets the frame count: "Jump *30" holds Jump for 30 frames, and a bare
			// "*5" afterwards repeats Jump for 5 more. A malformed count throws FormatException
			// and ends the program.
			if (words.Length > 0 && words[words.Length - 1].StartsWith("*"))
			{
				frames = int.Parse(words[words.Length - 1].Substring(1));
				words = words.Length == 1 ? last : words[..^1];
			}
			// The inputs are stored after the count is stripped, so a bare count repeats the
			// inputs rather than the count; an empty line stores an empty set.
			last = words;
			for (int i = 0; i < frames && !Application.quitRequested; i++)
			{
				Hold(words);
				Engine.Frame();
			}
			Console.WriteLine(Status());
		}
	}

	/// <summary>Button names, Axis=value, key:Name and mouseN, held for the coming frame.</summary>
	static void Hold(string[] words)
	{
		// The previous frame's inputs are cleared first, so only this line's words are held, and
		// the loop above has to call Hold again every frame.
		Input.Clear();
		foreach (string w in words)
		{
			// This check comes first, so any word with '=' is an axis: "Horizontal=-0.5" sets that
			// axis to -0.5. The invariant culture makes the dot the decimal separator whatever the
			// locale.
			if (w.Contains('='))
				Input.SetAxis(w.Substring(0, w.IndexOf('=')), float.Parse(w.Substring(w.IndexOf('=') + 1), System.Globalization.CultureInfo.InvariantCulture));
			else if (w.StartsWith("key:"))
				Input.SetKey(Enum.Parse<KeyCode>(w.Substring(4)), true);
			else if (w.StartsWith("mouse"))
				Input.SetMouseButton(int.Parse(w.Substring(5)), true);
			else
				Input.SetButton(w, true);
		}
	}

	static string Status()
	{
		Player player = Player.GetPlayer();
		Menu menu = UnityEngine.Object.FindObjectOfType<Menu>();
		// A player, when one exists, takes precedence over the menu; for the menu, its z rotation
		// is shown rounded to whole degrees.
		string who = player != null ? player.GetType().Name + " " + player.transform.position + (player.onGround ? " on ground" : " in air")
			: menu != null ? "ring " + menu.transform.eulerAngles.z.ToString("F0") : "no player";
		Pickup held = player != null ? player.GetHeldObject() : null;
		// Without a current Slot, the save part reads "no save".
		Slot s = Slot.current;
		string save = s == null ? "no save" : "unlocks " + s.unlockedCharacters + " | goo " + s.gooAltarProgress + " | crystal " + s.crystalAltarProgress
			+ " | mill " + s.millAltarProgress + " | paintings " + s.paintingsCollected + "/" + s.paintingsPlaced;
		return "frame " + Time.frameCount + " t=" + Time.time.ToString("F2") + " " + SceneManager.GetActiveScene().name + " | " + who
			+ " | holds " + (held != null ? held.name : "nothing") + " | " + save;
	}

	/// <summary>
	/// The position is set after parenting, so it is relative to the parent, or to the world when
	/// the parent is null.
	/// </summary>
	static GameObject Make(string name, Transform parent, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		return go;
	}

	/// <summary>An AudioPlayer with its clips set before it wakes, as a scene holds it.</summary>
	static AudioPlayer Sounds(string name, Transform parent, params string[] clips)
	{
		GameObject go = Make(name, parent, Vector3.zero);
		// The object stays inactive while the components and clips are added, so the AudioPlayer
		// wakes only at SetActive(true), with its clip list already filled.
		go.SetActive(false);
		go.AddComponent<AudioSource>();
		AudioPlayer player = go.AddComponent<AudioPlayer>();
		foreach (string clip in clips)
			player.clips.Add(AudioClip.Create(clip, 22050, 1, 44100, false));
		go.SetActive(true);
		return player;
	}

	/// <summary>
	/// Builds a button at height y on its parent, turned by angle degrees about z, with a black
	/// outline sprite and a white colour sprite as children, and adds T last.
	/// </summary>
	static T MakeButton<T>(string name, Transform parent, float y, float angle) where T : Button
	{
		GameObject go = Make(name, parent, Vector3.up * y);
		go.transform.localEulerAngles = Vector3.forward * angle;
		Make("outline", go.transform, Vector3.zero).AddComponent<SpriteRenderer>().color = Color.black;
		Make("color", go.transform, Vector3.zero).AddComponent<SpriteRenderer>().color = Color.white;
		return go.AddComponent<T>();
	}

	static void BuildMenu()
	{
		new GameObject("LoadOnStart").AddComponent<LoadOnStart>();
		new GameObject("AppInput").AddComponent<AppInput>();

		// The buttons start before the menu that sets them, so the menu is added last.
		GameObject ring = new GameObject("Menu");
		// The start button sits 2 units up and the restart button 2 units down, turned 180
		// degrees, on opposite sides of the ring.
		MakeButton<StartButton>("StartButton", ring.transform, 2, 0).isStartButton = true;
		MakeButton<RestartButton>("RestartButton", ring.transform, -2, 180);
		AudioPlayer cycle = Sounds("CycleAudio", ring.transform, "menu_cycle_A", "menu_cycle_B");
		AudioSource select = Make("SelectAudio", ring.transform, Vector3.zero).AddComponent<AudioSource>();
		select.clip = AudioClip.Create("menu_select", 22050, 1, 44100, false);
		// The sound fields are set after AddComponent, so the menu's Awake runs before they are
		// filled; only later callbacks, such as Start, see them.
		Menu menu = ring.AddComponent<Menu>();
		menu.cycleAudio = cycle;
		menu.selectAudio = select;
	}

	/// <summary>Surface ground, the scene start, the kid's spawner and the door the player arrives at.</summary>
	static void BuildGround(string doorName)
	{
		GameObject ground = new GameObject("Ground");
		ground.layer = LayerMask.NameToLayer("Surface");
		// The ground is a 200 by 1 by 40 box centred at y = -0.5, so its top face lies at y = 0.
		ground.transform.position = Vector3.down * 0.5f;
		ground.AddComponent<BoxCollider>().size = new Vector3(200, 1, 40);

		new GameObject("SceneInitializer").AddComponent<SceneInitializer>();
		new GameObject("AppInput").AddComponent<AppInput>();

		PlayerSpawner spawner = Make("PlayerSpawner", null, Vector3.up).AddComponent<PlayerSpawner>();
		spawner.playerPrefab = Resources.Load<GameObject>("Players/KidPrefab").GetComponent<Player>();
		spawner.cameraPrefab = Resources.Load<GameObject>("Players/CameraPrefab").GetComponent<PlayerCamera>();
		// The camera sits 4 units up and 12 behind the offset origin, tilted 15 degrees about x.
		spawner.cameraOffset = new Vector3(0, 4, -12);
		spawner.cameraEuler = new Vector3(15, 0, 0);

		Make(doorName, null, new Vector3(-4, 1.5f, 0)).AddComponent<Door>();
	}
}
