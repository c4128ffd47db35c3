/*
 * A truck follower that starts following the player only when within 12 units vertically, playing
 * startup, idle and honk sounds on the first start. It moves only while facing the target:
 * FaceTarget turns the X scale toward the target's side, and Follow runs the base movement only
 * when the signs match. A command stop is ignored by the base and only honks. Any other stop also
 * halts the engine sound and the sprite's sine scaling.
 */
using UnityEngine;

public class Semi : Follower
{
    SinScale scaler;

    public AudioPlayer startupAudio;
    public AudioPlayer honkAudio;
    float turnRate = 5f;
    float defaultScale = 1f;

    void Start()
    {
        listenToCommands = false;
        canLoseFollow = true;
        lemming = false;
        // The magnitude is kept separately because the sign of the X scale is used as the facing.
        defaultScale = Mathf.Abs(transform.localScale.x);
        scaler = transform.FindChild("Sprite").GetComponent<SinScale>();
        scaler.enabled = false;
    }

    internal override void StartFollow(Transform follow, bool isPlayer)
    {
        // Example: player at y 20 and truck at y 5 gives a difference of 15, over 12, so nothing
        // starts.
        if (Mathf.Abs(follow.transform.position.y - transform.position.y) <= 12f)
        {
            // Guards against replaying the startup sounds if StartFollow is called while already
            // following.
            if (state != FollowState.following)
            {
                startupAudio.PlaySound(0, 1f);
                startupAudio.audioSrc.loop = false;
                audioPlayer.PlaySoundAfterTime("truck_idleStart", 0.75f, 1f);
                DelayedSound d = audioPlayer.PlaySoundAfterClip("truck_idle", "truck_idleStart", 1f, 0, false);
                d.looping = true;
                honkAudio.PlaySound(0, 1f);
            }

            base.StartFollow(follow, isPlayer);
            scaler.enabled = true;
        }
    }

    public override void StopFollow(bool correctTagalong = true, bool byCommand = false)
    {
        base.StopFollow(correctTagalong, byCommand);

        if (byCommand && !listenToCommands)
        {
            honkAudio.PlaySound(0, 1f);
        }
        else
        {
            scaler.enabled = false;
            audioPlayer.audioSrc.Stop();
            honkAudio.PlaySound(1, 1f);
        }
    }

    /// <summary>
    /// Empty, so interacting does nothing, not even the base sound.
    /// </summary>
    public override void Interact(Player player)
    {
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Player") && state == FollowState.not)
        {
            Player player = Player.GetPlayer();
            StartFollow(player.transform, true);
        }
    }

    void OnTriggerStay(Collider other)
    {
        // Retries each frame while the player stays inside, so a truck first reached from too far
        // above or below starts once the height gap closes.
        if (state == FollowState.not)
        {
            if (other.gameObject.layer == LayerMask.NameToLayer("Player"))
            {
                Player player = Player.GetPlayer();
                StartFollow(player.transform, true);
            }
        }
    }

    bool FaceTarget()
    {
        CorrectFollowTransform();

        if (_fTransform != null)
        {
            float dist = _fTransform.position.x - transform.position.x;
            float pDist = (_fTransform.position - transform.position).magnitude;
            float sign = Mathf.Sign(dist);

            // Turns only when the target is more than 5 units to the side or at least 15 away
            // overall; a target 3 to the side and 10 away leaves the scale as it is.
            if (Mathf.Abs(dist) > 5 || pDist >= 15f)
            {
                // At turnRate 5 with defaultScale 1, going from -1 to 1 takes 0.4 s; the facing
                // check passes once scaleX reaches 0, since Mathf.Sign(0) is 1.
                scaleX = Mathf.MoveTowards(scaleX, sign * defaultScale, Time.deltaTime * turnRate);
            }

            // While the sprite still faces away, Follow skips the move, so the truck turns before
            // driving.
            return sign == Mathf.Sign(scaleX);
        }

        // Reached only after CorrectFollowTransform has already stopped the follow for a
        // non-player target.
        return false;
    }

    internal override void Follow()
    {
        if (FaceTarget())
        {
            base.Follow();
        }
    }
}
