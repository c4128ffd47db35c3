/*
 * A flower that wilts while held. After delay seconds of holding, death builds up each frame,
 * darkening and fading it and slowing its animation. When life runs out, Die drops it, thanks the
 * player and, spasmDelay seconds later, starts effects that tip it over, shrink it and destroy the
 * object. While it is alive and not held, death drains back toward zero. lifeCycle is 0 while
 * alive, 1 while dying and 2 once the effects have started, and it gates each step.
 */
using UnityEngine;

public class Sunflower : Denizen
{

    /// <summary>
    /// death counts seconds of wilting; pickedUp is the time of the last Interact.
    /// </summary>
    float death, pickedUp;
    const float delay = 0.5f, life = 10, alphaLoss = 0.5f, colorLoss = 0.75f;
    float timeOfDeath;
    const float spasmDelay = 2;
    SpriteRenderer _sr;
    Color _color;
    int lifeCycle;
    Effect deathEffect;

	internal override void Initialize ()
    {
        base.Initialize();
        _sr = GetComponent<SpriteRenderer>();
        _color = _sr.color;
        thanksHeight = 9;
	}

    float NearDeath()
    {
        // Fraction of life used up; a death of 2.5 against a life of 10 gives 0.25.
        return Mathf.Clamp01(death / life);
    }

    float LifeRemaining()
    {
        return (1 - NearDeath());
    }

    void UpdateLife()
    {
        // The first 0.5 s of each hold does not wilt the flower.
        if(Time.time - pickedUp >= delay && isHeld)
        {
            death += Time.deltaTime;
            UpdateColor();
            // Exact comparison works here because Clamp01 returns exactly 1 once death reaches 10.
            if(LifeRemaining() == 0)
            {
                Die();
            }
        }
        else if(!isHeld && lifeCycle == 0 && death != 0)
        {
            // Recovers at one second of death per second, the same rate at which it wilts.
            death = Mathf.MoveTowards(death, 0, Time.deltaTime);
            UpdateColor();
        }
    }

    void UpdateColor()
    {
        float nearDeath = NearDeath();
        float lifeLeft = LifeRemaining();
        // At nearDeath 0.5, 0.375 is subtracted from each colour channel and alpha becomes 0.75.
        float amt = nearDeath * colorLoss;
        float alph = (1 - (nearDeath * alphaLoss));
        // Subtracting a Color also subtracts its alpha of 1, which the next line overwrites.
        Color c = _color - new Color(amt, amt, amt);
        c.a = alph;
        _sr.color = c;
        animator.SetFloat("animSpeed", lifeLeft);
    }

    public override void Interact (Player player)
    {
        base.Interact(player);
        pickedUp = Time.time;
    }

    public void Die()
    {
        // Runs its effects only once, while the flower is held and still alive.
        if(isHeld && lifeCycle == 0)
        {
            Player playa = Player.GetPlayer();
            // throwOnDrop is off only during the EndSpecial call and is restored afterwards.
            playa.throwOnDrop = false;
            playa.EndSpecial();
            playa.throwOnDrop = true;
            isValid = false;
            SayThanks();
            rig.AddTorque(Random.value * Vector3.right, ForceMode.Impulse);
            lifeCycle = 1;
            timeOfDeath = Time.time;
            SetHappy(false);
            animator.Play("Normal");
        }
    }

    internal override void HandleTriggerEnter(Collider other)
    {
        if (!isHeld && isPlayer(other) && lifeCycle == 0)
        {
            SetHappy(true, true);
        }
    }

    void ManageDeath()
    {
        if(lifeCycle == 1 && Time.time - timeOfDeath >= spasmDelay)
        {
            Effect laydown = EffectManager.AddEffect(transform, "Sunflower", "localEulerX");
            laydown.motion.DefineAsSinMotion_Timed(15f, 1, 5);
            laydown.complete.DefineAsTimeLimit();
            EffectManager.AddEffect(transform, "Sunflower", "localEulerX", laydown);
            Effect cycle = EffectManager.latestAddedEffect;
            cycle.motion.DefineAsSinMotion_Timed(15, 1, 40);
            cycle.complete.DefineAsTimeLimit();
            EffectManager.AddEffect(transform, "Sunflower", "scaleX", laydown);
            Effect shrinkDown = EffectManager.latestAddedEffect;
            shrinkDown.targetIsRelative = false;
            // This effect destroys the flower's GameObject when it finishes.
            shrinkDown.destroyGameObj = true;
            shrinkDown.motion.DefineAsApproachMotion_Timed(0, 1);
            shrinkDown.complete.DefineAsTimeLimit();
            deathEffect = shrinkDown;
            lifeCycle = 2;
        }
    }

	void Update ()
    {
        // Follows the carried position first, then updates wilting, then checks whether the death
        // effects are due.
        PickupUpdate();
        UpdateLife();
        ManageDeath();
	}
}
