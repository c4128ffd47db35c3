/*
 * TransferData carries the destination door name and the moving player across a scene load.
 * Door.Teleport fills them, then either respawns at that door in the current scene or loads the
 * target scene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public static class TransferData {
    public static Player transferPlayer;

    /// <summary>
    /// Returns the first active door with exactly this name, or null.
    /// </summary>
    static public Door FindDoor(string name) {
        var doors = Object.FindObjectsOfType<Door>();
        foreach (var item in doors) {
            if (item.name == name)
                return item;
        }
        return null;
    }

    static public List<Door> FindDoors(string nameContains) {
        var list = new List<Door>();
        var doors = Object.FindObjectsOfType<Door>();
        foreach (var item in doors) {
            if (item.name.Contains(nameContains))
                list.Add(item);
        }
        return list;
    }

    static public string arriveAt = string.Empty;
}

public class Door : Interactable {
    public float playerDist = 0.5f;
    public string connectToDoor = string.Empty;
    public string connectToScene = string.Empty;

	// Use this for initialization
	void Start () {
	
	}

    public override void Interact(Player player) {
        Teleport(player);
    }

    public virtual void Teleport(Player player) {
        Teleport(player, connectToScene, connectToDoor);
    }

    static public void Teleport(Player player, string sceneName, string doorName) {
        // An empty scene or door name makes the teleport do nothing.
        if (sceneName != string.Empty && doorName != string.Empty) {
            TransferData.arriveAt = doorName;
            TransferData.transferPlayer = player;
            // When already in the target scene, the spawn runs directly instead of reloading.
            if (SceneManager.GetActiveScene().name == sceneName)
                SceneInitializer.SpawnAtDoor();
            else
                SceneManager.LoadScene(sceneName);
        }
    }

    public virtual void PositionPlayer(Player player) {
        // Places the player playerDist below the door along the door's own up axis; the red gizmo
        // marks that spot, lifted by 0.2.
        player.transform.position = transform.position - transform.up * playerDist;
    }

    public virtual void ArrivedAt() {

    }

    void OnDrawGizmos() {
        GIZ.DrawX(transform.position + Vector3.up * 0.2f - transform.up * playerDist, 1, Color.red);
    }

    // Update is called once per frame
    void Update () {
	
	}
}
