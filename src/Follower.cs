/*
 * Makes an object trail a target once the player enters its trigger. StartFollow finds or adds a
 * FollowQ on the target, takes that queue's last transform as the thing to chase, and joins the
 * queue. Each Update, Follow repairs a lost target and lerps toward a point just short of it.
 * Follow ends the chase if the distance exceeds loseDistance after the wait period. Stopping
 * clears the target and leaves the queue; lemming blocks ordinary stops, and listenToCommands
 * decides whether command stops are obeyed.
 */
using UnityEngine;

public class Follower : Interactable
{
    internal bool lemming;
    internal Transform _fTransform;
    internal FollowQ _followQ;
    public float maintainDistance = 1f;
    public float loseDistance = 25f;
    public float moveSpeed = 5f;

    internal bool _followingPlayer;
    internal bool canLoseFollow = true;
    internal bool listenToCommands = true;

    /// <summary>
    /// Seconds after StartFollow during which distance cannot end the follow; CanLoseWay turns true
    /// only once more than this has passed.
    /// </summary>
    internal float wait = 2f;
    internal float followStart;

    internal float currentDist;
    internal FollowState state;
    internal enum FollowState
    {
        not,
        following
    }

    bool CanLoseWay()
    {
        return Time.time - followStart > wait;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Player") && state == FollowState.not)
        {
            Player player = Player.GetPlayer();
            StartFollow(player.transform, true);
        }
    }

    void OnTriggerExit(Collider other)
    {
    }

    internal virtual void StartFollow(Transform follow, bool isPlayer)
    {
        followStart = Time.time;
        _followQ = ValidateQ(follow);
        // The chased transform is read from the queue before this follower is added to it.
        _fTransform = _followQ.LastTransform();
        _followQ.AddFollower(this);
        _followingPlayer = isPlayer;
        state = FollowState.following;
    }

    internal FollowQ ValidateQ(Transform onTransform)
    {
        FollowQ q = onTransform.GetComponent<FollowQ>();

        if (q == null)
        {
            q = onTransform.gameObject.AddComponent<FollowQ>();
        }

        return q;
    }

    internal virtual void SetFollowTarget(Transform follow)
    {
        _fTransform = follow;
        state = FollowState.following;
    }

    public virtual void StopFollow(bool correctTagalong = true, bool byCommand = false)
    {
        // A stop that comes from a command is ignored when listenToCommands is false.
        if (byCommand && !listenToCommands)
            return;

        // A lemming never stops through StopFollow, including the distance check in Follow; only
        // ForceStop ends its follow.
        if (lemming)
        {
            return;
        }
        else
        {
            ForceStop(correctTagalong);
        }
    }

    public virtual void ForceStop(bool correctTagalong = true)
    {
        _fTransform = null;
        _followingPlayer = false;
        state = FollowState.not;

        if (_followQ != null)
        {
            _followQ.RemoveFollower(this, correctTagalong);
        }
    }

    internal void CorrectFollowTransform()
    {
        // When the chased transform is gone, a player follower retargets the player and ensures a
        // FollowQ there; any other follower stops.
        if (_fTransform == null)
        {
            if (_followingPlayer)
            {
                _fTransform = Player.GetPlayer().transform;
                _followQ = ValidateQ(_fTransform);
            }
            else
            {
                StopFollow(true, false);
                return;
            }
        }
    }

    internal virtual void Follow()
    {
        CorrectFollowTransform();
        // Still null after the stop above, including for a lemming, whose StopFollow returns
        // without clearing state, so Follow simply returns each frame.
        if (_fTransform == null)
        {
            return;
        }
        Movement();

        if (currentDist > loseDistance && CanLoseWay())
        {
            StopFollow(true);
        }
    }

    internal virtual void Movement()
    {
        Vector3 dir = (_fTransform.position - transform.position);
        // The distance is measured before this frame's move and is what Follow compares with
        // loseDistance.
        currentDist = dir.magnitude;
        dir = dir.normalized;
        // Example: moveSpeed 5 at a 0.02 s frame gives a factor of 0.1, so each frame covers a
        // tenth of the way to a point maintainDistance short of the target.
        transform.position = Vector3.Lerp(transform.position,
                                          _fTransform.position - (dir * maintainDistance),
                                          moveSpeed * Time.deltaTime);
    }

    internal virtual void RunState()
    {
        if (state != FollowState.following)
        {
            return;
        }

        Follow();
    }

    void Update()
    {
        RunState();
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, loseDistance);
    }
}
