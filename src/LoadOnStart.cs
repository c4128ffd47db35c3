/*
 * Loads saved data on Awake; if loading fails, it creates a fresh slot and saves it.
 */
using UnityEngine;

public class LoadOnStart : MonoBehaviour {

    void Awake()
    {
        if (SaveLoad.Load() == false)
        {
            Slot.current = new Slot();
            SaveLoad.Save();
        }
    }
}
