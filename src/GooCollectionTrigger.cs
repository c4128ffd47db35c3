/*
 * An altar spot that takes a matching, valid skeleton the player is not holding, draws it in, and
 * hides it on arrival. It then shows grave dirt and saves this spot's flag.
 */
using UnityEngine;

public class GooCollectionTrigger : CollectionTrigger
{
    public GooAltarProgress altarPlace;
    MeshRenderer dirt;
    public bool collectDuck;

    internal override void Initialize()
    {
        // Looked up before base.Initialize, which can call IsCollected and so needs dirt to be
        // set.
        dirt = transform.FindChild("graveDirt").GetComponent<MeshRenderer>();
        base.Initialize();
        if ((Slot.current.gooAltarProgress & altarPlace) == altarPlace && isCollected == false){ IsCollected(); }
    }

    void OnTriggerStay(Collider other)
    {
        // Only an idle, empty spot can take a skeleton.
        if (collecting == CollectState.none && isCollected == false)
        {
            Skeleton skelly = other.GetComponent<Skeleton>();
            // collectDuck chooses between duck and non-duck skeletons, and the skeleton is
            // invalidated at once so no other spot takes it.
            if (skelly != null && skelly.isDuck == collectDuck && skelly.isValid == true)
            {
                Player player = Player.GetPlayer();
                if (player.holdSpot.hasItem(skelly) == false)
                {
                    StartCollecting(skelly.transform);
                    skelly.MakeInvalid();
                    skelly.DisableRig();
                }
            }
        }
    }

    internal override void IsCollected()
    {
        base.IsCollected();
        dirt.enabled = true;
        // Saves every time, including when the spot is being restored from a save.
        SaveProgress();
    }

    internal override void SaveProgress()
    {
        Slot.current.gooAltarProgress |= altarPlace;
        SaveLoad.Save();
    }

    internal override void OnArrival()
    {
        collectTransform.GetComponent<Skeleton>().HideSelf();
        base.OnArrival();
    }
}
