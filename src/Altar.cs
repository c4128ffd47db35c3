/*
 * Counts items placed toward collectionRequirements and, the first time the count reaches it,
 * plays an unlock sound and spawns unlockPrefab at unlockPosition; once hasSpawned is set, gains
 * and losses no longer change anything.
 */
using UnityEngine;

public class Altar : MonoBehaviour
{
	private int collected;
	public GameObject unlockPrefab;
	public Transform unlockPosition;
	public int collectionRequirements = 4;
	public bool hasSpawned;
    public AudioPlayer collectionAudio;
	
	void Start () 
	{
        if (collectionAudio == null){ collectionAudio = GetComponent<AudioPlayer>(); }
	}

	public void OneCollected()
	{
		collected++;
		if (collected >= collectionRequirements && hasSpawned == false)
		{
			Unlock();
		}
	}

	public void LostOne()
	{
		// The clamp keeps the count within 0..collectionRequirements; for example, a loss at 0
		// leaves it at 0.
		if (!hasSpawned){ collected = Mathf.Clamp(collected - 1, 0, collectionRequirements); }
	}

	public virtual void Unlock()
	{
        if (collectionAudio != null){ collectionAudio.PlaySound("Altar_unlock"); }
        hasSpawned = true;
		GameObject pickup = Instantiate(unlockPrefab);
		pickup.transform.position = unlockPosition.position;
	}

	void Update () 
	{
	
	}
}
