/*
 * Marks a spot as filled when an item is brought to it, and tells the linked altar about each gain
 * and loss with sphere and sound feedback. StartCollecting claims an item, and OnUpdate moves it
 * each frame until it reaches the spot plus collectOffset. OnArrival and then IsCollected run at
 * that point. Subclasses override these virtual steps to change how items are found, moved and
 * saved, and Initialize restores a spot that is already flagged collected.
 */
using UnityEngine;

public class CollectionTrigger : MonoBehaviour
{
    /// <summary>
    /// The state moves from none to collecting to full, and full means the altar has counted this
    /// spot.
    /// </summary>
    internal CollectState collecting;
    public Altar notifyAltar;
    public MeshRenderer notifySphere;
    internal Transform collectTransform;
    public Vector3 collectOffset = Vector3.zero;
    internal float collectSpeed = 5;
    public Unlocks relatedUnlock;
    public bool isCollected;
    public AudioSource collectionAudio;
    public AudioPlayer takingAudio;
    internal enum CollectState
    {
        none,
        collecting,
        full
    }
    Effect shrinkEffect;
	void Start () 
	{ Initialize(); }

    internal virtual void Initialize()
    {
        // Either the scene flag or the unlock check on relatedUnlock restores the spot at start.
        if (isCollected || (CharacterSelect.UnlockContains(CharacterSelect.unlocked, relatedUnlock)))
            IsCollected();
    }

    internal virtual void IsCollected()
    {
        // The guard keeps the altar from counting the same spot twice; a spot marked collected in
        // the scene still counts once.
        if (collecting != CollectState.full)
        {
            collecting = CollectState.full;
            isCollected = true;
            NotifySphere(true);
            notifyAltar.OneCollected();
            if (collectionAudio != null){ collectionAudio.Play(); }
        }
    }

    internal virtual void LostCollection()
    {
        // Only a filled spot can be lost. The altar count drops by one, and the sphere reverts
        // only while the altar has not unlocked.
        if (isCollected == true)
        {
            collecting = CollectState.none;
            isCollected = false;
            if (notifyAltar.hasSpawned == false)
                NotifySphere(false);
            notifyAltar.LostOne();
        }
    }

    /// <summary>
    /// Requires an AudioPlayer on the sphere with clip 0 for a gain and clip 1 for a loss; any
    /// other index only logs an error.
    /// </summary>
    internal virtual void NotifySphere(bool isCollected)
    {
        notifySphere.enabled = true;
        AudioPlayer audio = notifySphere.GetComponent<AudioPlayer>();

        if (isCollected == true)
        {
            // The stored loss effect is paused so that it and the new scale effect do not both
            // drive the sphere, which restarts at scale 3.
            if (shrinkEffect != null){ shrinkEffect.Pause(); }
            notifySphere.transform.localScale = Vector3.one * 3;
            Effect shrink = EffectManager.AddEffect(notifySphere.transform, "MBehaviour", "scale");
            shrink.motion.DefineAsSinMotion_Timed(6, 0.25f, 1);
            shrink.complete.DefineAsTimeLimit();
            shrink.targetIsRelative = false;
            audio.PlaySound(0, 1);
        }
        else
        {
            Effect grow = EffectManager.AddEffect(notifySphere.transform, "MBehaviour", "scale");
            grow.motion.DefineAsApproachMotion_Timed(0, 0.25f);
            grow.complete.DefineAsTimeLimit();
            grow.setValueAbsolutely = true;
            grow.targetIsRelative = false;
            // Kept so a later gain can pause it.
            shrinkEffect = grow;
            audio.PlaySound(1, 1);
        }
    }

    internal virtual void SaveProgress()
    {
        return;
    }

    internal virtual void StartCollecting(Transform cTransform)
    {
        collecting = CollectState.collecting;
        collectTransform = cTransform;
        // Clip 0 starts silent and fades up to full volume over 0.75 seconds.
        if (takingAudio != null){ takingAudio.PlaySound(0, 0); takingAudio.StartFade(1, 0.75f, false); }
    }

    internal virtual void OnArrival(){ if (takingAudio != null){ takingAudio.StartFade(0, 0.2f, true); } }

    internal virtual void OnUpdate()
    {
        if (collecting == CollectState.collecting)
        {
            // The item moves at most collectSpeed units per second, for example about 0.083 units
            // per frame at 5 units/s and 60 fps. MoveTowards lands exactly on the target when it
            // is within one step, so the equality check below is reached.
            collectTransform.position = Vector3.MoveTowards(collectTransform.position, transform.position + collectOffset, Time.deltaTime * collectSpeed);

            if (collectTransform.position == transform.position + collectOffset)
            {
                // IsCollected sets the state to full, which stops this movement from the next
                // frame on.
                OnArrival();
                IsCollected();
            }
        }
    }

    void Update() 
    {
        OnUpdate();    
    }
}
