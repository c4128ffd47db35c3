/*
 * Spawns a copy of a prefab at an offset from itself on each interaction, up to spawnLimit copies.
 */
using UnityEngine;

public class InteractSpawner : Interactable
{

    public GameObject spawnObject;
    public Vector3 spawnOffset;

    /// <summary>
    /// Example: 3 allows three spawns, 0 allows none, and any negative value removes the limit.
    /// </summary>
    public int spawnLimit = -1;
    int spawnCount;

    void Start()
    {
    }
    public override void Interact(Player player)
    {
        if (spawnCount < spawnLimit || spawnLimit < 0)
        {
            GameObject spawn = Instantiate(spawnObject);
            spawn.transform.position = transform.position + spawnOffset;
            spawnCount++;

            // The sound plays only when something spawns, since the base Interact is not called.
            audioPlayer.PlayRandomSound(1f);
        }
    }

    void OnDrawGizmos()
    {
        GIZ.DrawX(transform.position + spawnOffset, 1, Color.cyan);
    }
}
