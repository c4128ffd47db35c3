/*
 * An altar spot that takes a valid torch the player is not holding, draws it in, and destroys it
 * on arrival. It then lights its own flame, halo, sphere and light, and saves this spot's flag.
 */
using UnityEngine;

public class MillCollectionTrigger : CollectionTrigger
{
    public MillAltarProgress altarPlace;
    public Transform bezierTransform;
    MeshRenderer flameRender, sphereRender;
    Repellant repellant;
    Behaviour halo;
    Light pLight;
    Torch torch;

    /// <summary>
    /// This runs in Awake so the lighting starts off before Initialize, called from Start, may
    /// switch it on for a restored spot.
    /// </summary>
    void Awake()
    {
        flameRender = bezierTransform.FindChild("Flame").GetComponent<MeshRenderer>();
        repellant = bezierTransform.Find("Repellant").GetComponent<Repellant>();
        // Unity's Halo has no public scripting type, so it is fetched by name and toggled as a
        // Behaviour.
        halo = repellant.transform.GetComponent("Halo") as Behaviour;
        sphereRender = repellant.transform.FindChild("sphere_smooth").GetComponent<MeshRenderer>();
        pLight = repellant.transform.GetComponentInChildren<Light>();
        SetLighting(false);
    }

    internal override void Initialize()
    {
        base.Initialize();
        if ((Slot.current.millAltarProgress & altarPlace) == altarPlace && isCollected == false)
            IsCollected();
    }

    void SetLighting(bool asOn)
    {
        flameRender.enabled = asOn;
        halo.enabled = asOn;
        sphereRender.enabled = asOn;
        pLight.enabled = asOn;
    }

    void OnTriggerStay(Collider other)
    {
        if (collecting == CollectState.none && isCollected == false)
        {
            Transform parent = other.transform.parent;
            // Only a solid collider whose parent carries a valid torch counts; trigger colliders
            // are ignored.
            if (parent != null){ if (other.isTrigger == false){ Torch torch = parent.GetComponent<Torch>();  if (torch != null) { if (torch.isValid == true) {
                Player player = Player.GetPlayer();
                if (player.holdSpot.hasItem(torch) == false) {
                    // Stored so OnArrival can destroy the torch; a restored spot never arrives, so
                    // this stays unset there.
                    this.torch = torch;
                    StartCollecting(parent.transform);
                    torch.MakeInvalid();
                    torch.DisableRig();
            } } } } }
        }
    }

    internal override void IsCollected()
    {
        base.IsCollected();
        SetLighting(true);
        SaveProgress();
    }

    internal override void SaveProgress()
    {
        Slot.current.millAltarProgress |= altarPlace;
        SaveLoad.Save();
    }

    internal override void OnArrival()
    {
        torch.DestroySelf();
        base.OnArrival();
    }
}
