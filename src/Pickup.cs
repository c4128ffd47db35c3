/*
 * Lets the player carry an object. Interact hands it to the player and records its collider's
 * layer name, WasPickedUp marks it held, and each Update eases it toward its parent's local origin
 * and, optionally, toward a set up direction. PutDown frees it and restores the recorded layer.
 * Highlighting is suppressed while the object is held, and impacts play a sound scaled by hit
 * speed.
 */
using UnityEngine;

public class Pickup : Interactable
{
    enum PickUpState { free, pickingUp };

    public AudioPlayer collideAudio;
    public Collider myCollider;
    public float throwForce = 45;
    public float audioMultiplier = 0.2f;
    public bool orientToUpVector = true;
    public Vector3 holdUpVector = Vector3.up;
    /// <summary>
    /// Layer name recorded on pickup; while it is empty, PutDown leaves the layer alone.
    /// </summary>
    string dLayer = string.Empty;

    Placeable _placeable;
    /// <summary>
    /// Looked up on demand and cached; the lookup repeats on each access until a Placeable
    /// component is found.
    /// </summary>
    public Placeable placeable
    {
        get
        {
            if (_placeable == null)
            {
                _placeable = gameObject.GetComponent<Placeable>();
            }
            return _placeable;
        }
    }

    PickUpState puState;

    public bool isHeld { get { return puState != PickUpState.free; } }

    public virtual void PutDown(Vector3 direction)
    {
        SceneInitializer.DestroyOnLoad(gameObject);
        puState = PickUpState.free;
        // Restores the collider's layer from the name recorded at pickup.
        SetCollider(false);
    }

    public override void StartHighlight()
    {
        if (puState == PickUpState.free)
            base.StartHighlight();
    }

    public override void StopHighlight()
    {
        base.StopHighlight();
    }
    
    public override void Interact(Player player)
    {
        player.PickupObject(this);
        SetCollider(true);
    }

    void SetCollider(bool toNoCollide)
    {
        if(myCollider != null)
        {
            // Only records the current layer name; nothing in this method changes the layer on
            // pickup.
            if(toNoCollide)
                dLayer = LayerMask.LayerToName(myCollider.gameObject.layer);
            else if (dLayer != string.Empty)
                myCollider.gameObject.layer = LayerMask.NameToLayer(dLayer);
        }
    }

    void OnCollisionEnter(Collision other)
    {
        if (collideAudio != null)
            collideAudio.PlayRandomSound(Mathf.Clamp01(other.relativeVelocity.magnitude * audioMultiplier));
    }

    public void WasPickedUp()
    {
        StopHighlight();
        puState = PickUpState.pickingUp;
    }

    internal void PickupUpdate()
    {
        if (puState == PickUpState.pickingUp)
        {
            // Moves toward the parent's origin at 25 units per second and reaches it exactly
            // instead of overshooting.
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, Vector3.zero, Time.deltaTime * 25);
            if (orientToUpVector)
                transform.up = Vector3.MoveTowards(transform.up, holdUpVector, Time.deltaTime * 15);
        }
    }

    /// <summary>
    /// A subclass that declares its own Update must call PickupUpdate itself, as Sunflower does.
    /// </summary>
    void Update()
    {
        PickupUpdate();
    }
}
