/*
 * A follower that is collected when the player touches it and then follows as a lemming, so
 * neither commands nor distance stop it. When notifyUnlock is set, collecting plays its sound,
 * adds its flag to the current slot's collected paintings and saves. An original whose flag is
 * already set destroys itself at start.
 */
using UnityEngine;

public class Painting : Follower
{
    public PaintingProgress paintingUnlock;
    public bool notifyUnlock = true;
    public bool isOriginal;
    AudioSource collectAudio;

    void Start()
    {
        collectAudio = GetComponent<AudioSource>();
        listenToCommands = false;
        canLoseFollow = false;
        lemming = true;

        // Every bit of paintingUnlock must already be set in paintingsCollected for the original
        // to be removed.
        if (isOriginal && (Slot.current.paintingsCollected & paintingUnlock) == paintingUnlock)
        {
            Destroy(gameObject);
        }
    }

    internal override void StartFollow(Transform follow, bool isPlayer)
    {
        // An invalid painting ignores the player entirely.
        if (isValid)
        {
            base.StartFollow(follow, isPlayer);
            transform.localScale = Vector3.one;

            if (notifyUnlock)
            {
                collectAudio.Play();
                Slot.current.paintingsCollected |= paintingUnlock;
                SaveLoad.Save();
            }
        }
    }
}
