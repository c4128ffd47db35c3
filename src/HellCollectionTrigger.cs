/*
 * An altar spot for one painting. A matching painting is drawn in, and then each PrismTop child
 * plays a chain of closing effects. When the tracked chain completes, the glow turns on, a ring
 * prefab spawns above, the box collider is enabled, and the spot is collected and saved. A saved
 * or scene-flagged spot runs the same closing at start, so restored spots animate too.
 */
using UnityEngine;
using System.Collections.Generic;

public class HellCollectionTrigger : CollectionTrigger
{
    enum PrismState
    {
        none,
        closing,
        closed
    }
    PrismState state;
    List<Transform> toppers = new List<Transform>();
    public AudioPlayer movementAudio;
    public PaintingProgress relatedMemorabilia;
    Effect closeEffect;
    GameObject glow;
    public GameObject ringPrefab;

    internal override void Initialize()
    {
        collectSpeed = 10;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.name.Contains("PrismTop"))
                toppers.Add(child);
        }
        glow = transform.FindChild("PrismGlow").gameObject;
        glow.SetActive(false);
        if (isCollected == true || (Slot.current.paintingsPlaced & relatedMemorabilia) == relatedMemorabilia)
            CloseAllToppers();
    }

    void CloseAllToppers()
    {
        state = PrismState.closing;
        foreach (Transform topper in toppers)
        {
            // Only the last topper's effect is kept, and its completion is taken to mean that all
            // toppers have closed.
            closeEffect = CloseTopper(topper);
        }
    }

    Effect CloseTopper(Transform topper)
    {
        Effect ups = EffectManager.AddEffect(topper, "MBehaviour", "localY");
        ups.targetIsRelative = false;
        ups.motion.DefineAsSinMotion_Timed(Mathf.Abs(topper.localPosition.y), 2.7f, 0.5f);
        ups.complete.DefineAsTimeLimit();

        Effect spin = EffectManager.AddEffect(topper, "MBehaviour", "delay", ups);
        spin.targetIsRelative = false;
        spin.motion.DefineAsApproachMotion_Timed(0, 0.5f);
        spin.complete.DefineAsTimeLimit();

        Effect flatX = EffectManager.AddEffect(topper, "MBehaviour", "localX", spin);
        flatX.targetIsRelative = false;
        flatX.motion.DefineAsApproachMotion_Timed(0, 0.8f);
        flatX.complete.DefineAsTimeLimit();
        EffectManager.AddCopy(flatX, "localZ", false);
        movementAudio.PlaySound("Prism_Raise");
        // Each topper plays the raise sound and queues its own closing sound 3.2 seconds later.
        movementAudio.PlaySoundAfterTime("Prism_Close", 3.2f);

        // Returns whatever EffectManager registered last, which closeEffect then tracks.
        return EffectManager.latestAddedEffect;
    }

    /// <summary>
    /// This spot gives no sphere feedback.
    /// </summary>
    internal override void NotifySphere(bool isCollected){  }

    void IsFullyClosed()
    {
        state = PrismState.closed;
        glow.SetActive(true);
        GameObject node = Instantiate(ringPrefab);
        node.transform.position = transform.position + (Vector3.up * 2.5f);
        GetComponent<BoxCollider>().enabled = true;
        IsCollected();
    }

    /// <summary>
    /// Unlike the base, arriving does not collect here; the spot is collected only when closing
    /// finishes.
    /// </summary>
    internal override void OnUpdate()
    {
        if (collecting == CollectState.collecting)
        {
            collectTransform.position = Vector3.MoveTowards(collectTransform.position, transform.position + collectOffset, Time.deltaTime * collectSpeed);

            if (collectTransform.position == transform.position + collectOffset)
            {
                // The state stays collecting until IsCollected runs, so this call repeats every
                // frame while the painting sits in place.
                OnArrival();
            }
        }
        if (state == PrismState.closing && closeEffect.isComplete == true)
        {
            IsFullyClosed();
        }
    }

    internal override void SaveProgress()
    {
        Slot.current.paintingsPlaced |= relatedMemorabilia;
        SaveLoad.Save();
    }

    internal override void OnArrival()
    {
        // This guard makes the toppers close only once, despite the repeated calls.
        if (state == PrismState.none)
        {
            CloseAllToppers();
            if (takingAudio != null){ takingAudio.StartFade(0, 0.2f, true); }
        }
        base.OnArrival();
    }

    internal override void IsCollected()
    {
        base.IsCollected();
        SaveProgress();
        // This is set here as well because base.IsCollected skips everything when the state is
        // already full.
        isCollected = true;
        // On restore no item was drawn in, so collectTransform is null and nothing is destroyed.
        if (collectTransform != null){ Destroy(collectTransform.gameObject); }
    }

    void OnTriggerStay(Collider other)
    {
        if (collecting == CollectState.none && isCollected == false)
        {
            Painting painting = other.gameObject.GetComponent<Painting>();
            if (painting != null && painting.isValid == true && painting.paintingUnlock == relatedMemorabilia)
            {
                // The painting is stopped and invalidated so that only this spot claims it.
                painting.ForceStop(true);
                StartCollecting(painting.transform);
                painting.MakeInvalid();
            }
        }
    }
}
