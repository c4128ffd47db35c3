/*
 * Runs a character with two phases. While giveLove is set by SetHappy, she spawns small hearts at
 * each interval. On the first interaction with an empty-handed player, she gives a big heart that
 * the player picks up. After that she shows no more happiness, speeds up the existing small hearts
 * so they leave, and shivers from Update at random gaps of 1 to 4.5 seconds. hasGiven is the
 * one-way switch between the two phases.
 */
using UnityEngine;

public class Wife : Denizen
{
    public Sprite normal, happy;
    SpriteRenderer sr;
    bool giveLove, hasGiven;
    /// <summary>
    /// shiverWait starts at 1 and is re-rolled after each shiver.
    /// </summary>
    float delayStart, lastShiver, shiverWait = 1;
    public GameObject lilHeartPrefab;
    public GameObject bigHeartPrefab;
    public AudioPlayer shiverAudio;
    public AudioPlayer gaspAudio;
    Transform spawnPos;
    Player hubby;

    internal override void Initialize()
    {
        // Overwrites the inherited delay, which sets the gap between heart spawns to 1.25 s.
        delay = 1.25f;
        sr = GetComponent<SpriteRenderer>();
        // Hearts appear at the first child's position, so that child must exist.
        spawnPos = transform.GetChild(0);
        SetHappy(false);
    }

    void Start()
    {
        hubby = Player.GetPlayer();
    }

    public override void Interact(Player player)
    {
        if(!hasGiven && !player.isHoldingSomething())
        {
            // The big heart prefab must carry a Pickup, or the player is handed null.
            GameObject myHeart = SpawnObject(bigHeartPrefab);
            gaspAudio.PlaySound(0);
            player.PickupObject(myHeart.GetComponent<Pickup>());
            hasGiven = true;
            // Drops her priority to 0 once the heart has been given.
            priority = 0;
            SetHappy(false);
            KillHearts();
        }
    }

    internal override void SetHappy(bool isHappy, bool sayingHi = false)
    {
        if(isHappy && !hasGiven)
        {
            sr.sprite = happy;
            Effect happyFace = EffectManager.AddEffect(transform, "Wife", "scaleY");
            happyFace.motion.DefineAsSinMotion_Timed(0.1f, 0.25f, 1);
            happyFace.complete.DefineAsTimeLimit();
        }
        else
        {
            sr.sprite = normal;
            if(hasGiven)
            {
                Shiver();
            }
            else
            {
                Effect unhappyFace = EffectManager.AddEffect(transform, "Wife", "scaleY");
                unhappyFace.motion.DefineAsSinMotion_Timed(-0.1f, 0.25f, 1);
                unhappyFace.complete.DefineAsTimeLimit();
            }
        }
        // Always overwritten, so any call without sayingHi stops the small-heart stream.
        giveLove = sayingHi;
    }

    void KillHearts()
    {
        MoveAndDestroy mad;
        Wobble wob;
        // Every object tagged LilHeart must have both MoveAndDestroy and Wobble components.
        GameObject[] hearts = GameObject.FindGameObjectsWithTag("LilHeart");
        foreach(GameObject heart in hearts)
        {
            mad = heart.GetComponent<MoveAndDestroy>();
            // Makes each heart move four times faster, live half as long and wobble ten times
            // faster.
            mad.moveRate *= 4;
            mad.life *= 0.5f;
            wob = heart.GetComponent<Wobble>();
            wob.rate *= 10;
        }
    }

    void Shiver()
    {
        Effect shiver = EffectManager.AddEffect(transform, "Wife", "localEulerZ");
        shiver.motion.DefineAsSinMotion_Timed(10, 0.25f, 4);
        shiver.complete.DefineAsTimeLimit();
        shiverAudio.PlayRandomSound(1);
        lastShiver = Time.time;
        // Picks the next gap between shivers, from 1 to 4.5 seconds.
        shiverWait = Random.Range(1f, 4.5f);
    }

    GameObject SpawnObject (GameObject prefab)
    {
        GameObject myObj = Instantiate(prefab);
        myObj.transform.position = spawnPos.position;
        return myObj;
    }

	void Update ()
    {
	    if(!hasGiven && giveLove && Time.time - delayStart >= delay)
        {
            // Each interval spawns two small hearts: one at the spawn point and one 2.5 units
            // above the player.
            SpawnObject(lilHeartPrefab);
            GameObject heart = Instantiate(lilHeartPrefab);
            heart.transform.position = hubby.transform.position + (Vector3.up * 2.5f);
            delayStart = Time.time;
        }
        else if(hasGiven)
        {
            // Once the heart is given, a shiver plays whenever the random wait has passed since
            // the last one.
            if(Time.time - lastShiver >= shiverWait)
            {
                Shiver();
            }
        }
	}
}
