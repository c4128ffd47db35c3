using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test class starts from an empty world and a fresh data folder.</summary>
public abstract class GameTest
{
	protected readonly string dataPath;

	protected GameTest()
	{
		Engine.Reset();
		dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
		SaveLoad.saveSlots.Clear();
		Slot.current = new Slot();
		EffectManager.defaultBools = new AddDefaults();
		CharacterSelect.isChoosing = false;
		CharacterSelect.canSelect = true;
		CharacterSelect.unlocked = Unlocks.kid | Unlocks.house;
	}

	protected static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }

	/// <summary>A spawner of the prefab and the player camera, as a scene holds it.</summary>
	internal static PlayerSpawner Spawner(string prefab, Vector3 at)
	{
		PlayerSpawner spawner = Make<PlayerSpawner>(at);
		spawner.playerPrefab = Resources.Load<GameObject>("Players/" + prefab).GetComponent<Player>();
		spawner.cameraPrefab = Resources.Load<GameObject>("Players/CameraPrefab").GetComponent<PlayerCamera>();
		return spawner;
	}

	/// <summary>A cube trigger of the given size on the object.</summary>
	internal static BoxCollider Trigger(GameObject go, float size)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = Vector3.one * size;
		return box;
	}

	/// <summary>Ground on the Surface layer, where players land.</summary>
	protected static BoxCollider Surface(Vector3 at, Vector3 size)
	{
		BoxCollider box = Make<BoxCollider>(at, "Ground");
		box.size = size;
		box.gameObject.layer = LayerMask.NameToLayer("Surface");
		return box;
	}

	/// <summary>Held for one frame, let go the next; the axis of the same name is set first.</summary>
	protected static void Press(string button = "Special", float axis = 0)
	{
		Input.SetAxis(button, axis);
		Input.SetButton(button, true);
		Frames(1);
		Input.SetButton(button, false);
		Frames(1);
	}

	internal static T Make<T>(Vector3 position, string name = null) where T : Component
	{
		GameObject go = new GameObject(name ?? typeof(T).Name);
		go.transform.position = position;
		return go.AddComponent<T>();
	}
}
