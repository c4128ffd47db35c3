/*
 * Base for creatures the player can pick up; Awake runs the virtual Initialize, which caches the
 * components and children the other methods rely on. Interacting freezes the rigidbody, shows the
 * happy pose without the greeting, and moves the collider child onto the NoPlayerCollide layer.
 * Putting down reverses that and throws the creature. Trigger events go through virtual handlers
 * so subclasses can replace the player greeting, and those handlers do nothing while the creature
 * is held.
 */
using UnityEngine;

public class Denizen : Pickup
{
    public GameObject thanksPrefab;
    internal float thanksHeight = 2f;

    internal SpriteRenderer hello;
    internal Rigidbody rig;
    internal Animator animator;
    internal GameObject colliderObject;
    internal string defaultLayer = "Default";

    void Awake()
    {
        // Setup sits in Initialize so subclasses can replace it; an override that skips the base
        // leaves these fields unset.
        Initialize();
    }

    internal virtual void Initialize()
    {
        rig = GetComponent<Rigidbody>();
        animator = GetComponent<Animator>();
        Transform h = transform.FindChild("HELLO");
        if (h != null) hello = h.GetComponent<SpriteRenderer>();
        // The result of FindChild is used without a check, so each Denizen keeping this Initialize
        // needs a child named Collider.
        colliderObject = transform.FindChild("Collider").gameObject;

        tag = "IgnoreGlobalCommands";
        // Records the object's own layer so PutDown can return the collider child to it after the
        // NoPlayerCollide swap.
        defaultLayer = LayerMask.LayerToName(gameObject.layer);
        InitHighlight();
    }

    public override void PutDown(Vector3 direction)
    {
        base.PutDown(direction);
        rig.isKinematic = false;
        rig.useGravity = true;
        rig.AddForce(direction * throwForce);
        SetColliderLayer(defaultLayer);
    }

    internal virtual void SetColliderLayer(string layerName)
    {
        colliderObject.layer = LayerMask.NameToLayer(layerName);
    }

    public override void Interact(Player player)
    {
        rig.isKinematic = true;
        rig.useGravity = false;
        // Happy animation on, greeting sprite hidden.
        SetHappy(true, false);
        SetColliderLayer("NoPlayerCollide");

        base.Interact(player);
    }

    internal virtual void SayThanks()
    {
        GameObject thanksObj = Instantiate(thanksPrefab);
        thanksObj.transform.position = (transform.position) + (Vector3.up * thanksHeight);
        // Plays the Happy state directly, apart from the isHappy bool.
        animator.Play("Happy");
    }

    internal virtual void SetHappy(bool isHappy, bool sayingHi = true)
    {
        animator.SetBool("isHappy", isHappy);
        // Without a child HELLO, hello stays null and there is no sign to show.
        if (hello != null) hello.enabled = sayingHi;
    }

    internal virtual void HandleTriggerEnter(Collider other)
    {
        // While held, entering or leaving the player's trigger leaves the mood unchanged.
        if (isHeld)
            return;

        if (isPlayer(other))
        {
            SetHappy(true);
        }
    }

    internal virtual void HandleTriggerExit(Collider other)
    {
        if (isHeld)
            return;

        if (isPlayer(other))
        {
            SetHappy(false, false);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        HandleTriggerEnter(other);
    }

    void OnTriggerExit(Collider other)
    {
        HandleTriggerExit(other);
    }
}
