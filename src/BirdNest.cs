/*
 * A denizen that animates every child Animator together and spawns its thanks object higher than
 * the default. It eats grubs: while a collider tagged Edible stays in its trigger, a grub that is
 * valid and not held makes it say thanks, and Eaten is called on that grub.
 */
using UnityEngine;

public class BirdNest : Denizen
{
    Animator[] _animators;

    internal override void Initialize()
    {
        base.Initialize();
        thanksHeight = 4f;
        _animators = GetComponentsInChildren<Animator>();
    }

    void SetAnimatorsBool(Animator[] animators, string name, bool value)
    {
        foreach (Animator a in animators)
        {
            a.SetBool(name, value);
        }
    }

    internal override void SayThanks()
    {
        // Unlike the base version, this plays no animation on a root Animator; with thanksHeight 4
        // the object appears 4 units above the nest.
        GameObject thanksObj = Instantiate(thanksPrefab);
        thanksObj.transform.position = (transform.position) + (Vector3.up * thanksHeight);
    }

    internal override void SetHappy(bool isHappy, bool sayingHi = true)
    {
        SetAnimatorsBool(_animators, "isHappy", isHappy);
        hello.enabled = sayingHi;
    }

    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Edible")
        {
            Grub grub = other.GetComponentInParent<Grub>();

            // Eaten clears isValid, so on later stay frames the same grub is skipped and thanks
            // are said once per grub.
            if (grub != null && grub.isValid && !grub.isHeld)
            {
                SayThanks();
                grub.Eaten();
            }
        }
    }
}
