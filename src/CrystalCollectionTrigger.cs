/*
 * An altar spot that is filled the moment a follower or the player enters its trigger, with no
 * travel toward it. A child highlight shows while the spot is filled. Progress is saved only once
 * the altar has unlocked, and then as all places at once.
 */
using UnityEngine;

public class CrystalCollectionTrigger : CollectionTrigger
{
    Transform currentHolder;
    public CrystalAltarProgress altarPlace;
    MeshRenderer highlight;

    bool currentIsPlayer;

    internal override void Initialize()
    {
        // Looked up before base.Initialize, which may call IsCollected and so needs highlight to
        // be set.
        highlight = transform.FindChild("Highlight").GetComponent<MeshRenderer>();
        highlight.enabled = false;
        base.Initialize();
        // This is a flag test: for example, saved 0101 with place 0100 gives 0100, a match, so the
        // spot is restored.
        if ((Slot.current.crystalAltarProgress & altarPlace) == altarPlace && isCollected == false)
            IsCollected();
    }

    void OnTriggerStay(Collider other)
    {
    }

    void OnTriggerEnter(Collider other)
    {
        if (isCollected == false && notifyAltar.hasSpawned == false)
        {
            Follower follower = other.gameObject.GetComponentInParent<Follower>();
            if (other.gameObject.layer == LayerMask.NameToLayer("Follower"))
            {
                StartCollecting(other.transform);
                currentIsPlayer = false;
                // Collected at once, because this StartCollecting override plays no audio and
                // IsCollected sets the state to full, so OnUpdate never moves the follower.
                IsCollected();
            }
            else if (other.gameObject.layer == LayerMask.NameToLayer("Player") && currentIsPlayer == false)
            {
                StartCollecting(other.transform);
                currentIsPlayer = true;
                IsCollected();
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        // Only the holder leaving releases the spot; others passing through leave it held.
        if (isCollected == true && notifyAltar.hasSpawned == false)
        {
            if (other.gameObject.layer == LayerMask.NameToLayer("Player") && currentIsPlayer == true)
            {
                currentHolder = null;
                currentIsPlayer = false;
                LostCollection();
            }
            else if (other.transform == collectTransform)
            {
                currentHolder = null;
                currentIsPlayer = false;
                LostCollection();
            }
        }
    }

    internal override void IsCollected()
    {
        highlight.enabled = true;
        base.IsCollected();
        // When this was the last required spot, hasSpawned becomes true inside base.IsCollected,
        // so this same call saves.
        if (notifyAltar.hasSpawned == true)
            SaveProgress();
    }

    internal override void LostCollection()
    {
        highlight.enabled = false;
        base.LostCollection();
    }

    internal override void StartCollecting(Transform cTransform)
    {
        collecting = CollectState.collecting;
        collectTransform = cTransform;
    }

    internal override void SaveProgress()
    {
        // Sets every place at once rather than adding only altarPlace.
        Slot.current.crystalAltarProgress = CrystalAltarProgress.all;
        SaveLoad.Save();
    }

    internal override void OnArrival(){  }
}
