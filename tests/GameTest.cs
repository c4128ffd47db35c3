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

	protected static T Make<T>(Vector3 position, string name = null) where T : Component
	{
		GameObject go = new GameObject(name ?? typeof(T).Name);
		go.transform.position = position;
		return go.AddComponent<T>();
	}
}
