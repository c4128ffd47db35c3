/*
 * Keeps a list of save slots, writes them as JSON to entry.diary under the application data path,
 * and reads them back into Slot.current. Save adds the current slot to the list if absent, then
 * writes every slot. Load returns false when the file is missing or JsonUtility throws an
 * ArgumentException, and otherwise makes the first stored slot current. ResetSave and FullUnlock
 * overwrite the current slot's progress and save at once.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public static class SaveLoad{

	public static List<Slot> saveSlots = new List<Slot>();

	[System.Serializable]
	class SaveData{
		public List<Slot> slots;
	}

	public static void Save(){

    if(!saveSlots.Contains(Slot.current)){
      saveSlots.Add(Slot.current);
    }

    SaveData data = new SaveData();
    data.slots = saveSlots;
    File.WriteAllText(Application.dataPath+"/entry.diary", JsonUtility.ToJson(data));
  }

  public static bool Load(){
  	if(File.Exists(Application.dataPath+"/entry.diary")){

    SaveData data;
    try{
      data = JsonUtility.FromJson<SaveData>(File.ReadAllText(Application.dataPath+"/entry.diary"));
    }catch(System.ArgumentException){
      return false;
    }
    saveSlots = data.slots;

    Slot.current = saveSlots[0];

    return true;
  	}else{
  		return false;
  	}
  }

  public static void Restart(){
    // Progress is reset only when a save loaded; without a file nothing is written.
    if(SaveLoad.Load()){
      ResetSave();
    }
  }

  public static void ResetSave(){
    Slot.current.unlockedCharacters = Unlocks.kid | Unlocks.house;

    Slot.current.gooAltarProgress = GooAltarProgress.none;
    Slot.current.crystalAltarProgress = CrystalAltarProgress.none;
    Slot.current.millAltarProgress = MillAltarProgress.none;
    Slot.current.paintingsCollected = PaintingProgress.none;
    Slot.current.paintingsPlaced = PaintingProgress.none;

    Save();
  }

  public static void FullUnlock(){
    Slot.current.unlockedCharacters = Unlocks.kid | Unlocks.duck | Unlocks.spheroid | Unlocks.lantern | Unlocks.house;

    Slot.current.gooAltarProgress = GooAltarProgress.all;
    Slot.current.crystalAltarProgress = CrystalAltarProgress.all;
    Slot.current.millAltarProgress = MillAltarProgress.all;

    Slot.current.paintingsCollected = PaintingProgress.all;
    Slot.current.paintingsPlaced = PaintingProgress.all;

    Save();
  }
}

[System.Serializable]
public class Slot{

  /// <summary>
  /// New slots begin with kid and house unlocked, the same values ResetSave restores.
  /// </summary>
  public Unlocks unlockedCharacters = Unlocks.kid | Unlocks.house;

  public GooAltarProgress gooAltarProgress; public CrystalAltarProgress crystalAltarProgress; public MillAltarProgress millAltarProgress;
  public PaintingProgress paintingsCollected, paintingsPlaced;

  public static Slot current;

  public void SaveUnlocks(){
    unlockedCharacters = CharacterSelect.unlocked;
  }
}
