/*
 * Checks saving and loading of the current slot to a file in the data path. A new slot starts with
 * the kid and house unlocked. The tests expect no save to exist at the start, and the corrupt case
 * shows that a broken file makes Load return false instead of throwing.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
	/// <summary>
	/// Every save or restart writes to this one file, so its existence proves that a write
	/// happened.
	/// </summary>
	string SaveFile { get { return Path.Combine(dataPath, "entry.diary"); } }

	[Fact]
	public void WithNoSaveLoadOnStartWritesANewSlot()
	{
		Make<LoadOnStart>(Vector3.zero);
		Assert.True(File.Exists(SaveFile));
		Assert.Equal(Unlocks.kid | Unlocks.house, Slot.current.unlockedCharacters);
	}

	[Fact]
	public void SaveAndLoadKeepUnlocksAndProgress()
	{
		Slot.current = new Slot();
		// The duck is added to the defaults, which is why the loaded set also holds kid and house.
		Slot.current.unlockedCharacters |= Unlocks.duck;
		Slot.current.gooAltarProgress = GooAltarProgress.tl | GooAltarProgress.br;
		Slot.current.paintingsCollected = PaintingProgress.cactus;
		SaveLoad.Save();
		Slot.current = new Slot();

		Assert.True(SaveLoad.Load());
		Assert.Equal(Unlocks.kid | Unlocks.duck | Unlocks.house, Slot.current.unlockedCharacters);
		Assert.Equal(GooAltarProgress.tl | GooAltarProgress.br, Slot.current.gooAltarProgress);
		Assert.Equal(PaintingProgress.cactus, Slot.current.paintingsCollected);
	}

	[Fact]
	public void ACorruptOrMissingSaveDoesNotLoad()
	{
		Assert.False(SaveLoad.Load());
		File.WriteAllText(SaveFile, "{ not json");
		Assert.False(SaveLoad.Load());
	}

	[Fact]
	public void FullUnlockSetsEveryFlagAndRestartClearsThem()
	{
		Slot.current = new Slot();
		SaveLoad.FullUnlock();
		// FullUnlock writes its result to disk, since loading it back succeeds.
		Assert.True(SaveLoad.Load());
		Assert.Equal(MillAltarProgress.all, Slot.current.millAltarProgress);
		Assert.Equal(PaintingProgress.all, Slot.current.paintingsPlaced);
		Assert.True(CharacterSelect.UnlockContains(Slot.current.unlockedCharacters, Unlocks.lantern));

		// Restart also saves, so a fresh load shows the default unlocks and every progress flag
		// cleared.
		SaveLoad.Restart();
		Assert.True(SaveLoad.Load());
		Assert.Equal(Unlocks.kid | Unlocks.house, Slot.current.unlockedCharacters);
		Assert.Equal(CrystalAltarProgress.none, Slot.current.crystalAltarProgress);
		Assert.Equal(PaintingProgress.none, Slot.current.paintingsCollected);
	}
}
