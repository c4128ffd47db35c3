/*
 * Holds the roster of unlocked playable characters and runs the in-world ring used to swap the
 * current player for another. Static state (the unlock flags, the paired prefab lists and the
 * active choice) is shared by every caller, while one scene instance shows a sphere per unlocked
 * character around a tracked transform. RevealSelf loads the roster, puts physics to sleep and
 * shows the ring, and PickNext or SetActive turn it. ChooseCurrent plays the chosen sphere's
 * effect, and when that effect completes Update calls ReplacePlayer, which wakes physics and
 * spawns the new character in place of the old.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterSelect : MonoBehaviour
{
    // unlocked details
    public static List<Player> unlockedPlayers = new List<Player>();
    /// <summary>
    /// Players and sphere prefabs are added in pairs by LoadIfUnlocked, so index i in
    /// unlockedPlayers matches spherePrefabs[i] and the instance's _spheres[i]; that index is what
    /// the selection methods pass around.
    /// </summary>
    public static List<SelectSphere> spherePrefabs = new List<SelectSphere>();
    public static Unlocks unlocked = Unlocks.kid | Unlocks.house;     // Kid + House start unlocked
    public static Player oldmanPrefab;
    public static Player kidPrefab;

    /// <summary>
    /// Set by RevealSelf; SetActive and Close check it for null before touching the ring.
    /// </summary>
    static CharacterSelect myInstance = null;
    static Player activePlayer = null;
    /// <summary>
    /// Makes Load a one-time read of the save slot unless forceReload is passed.
    /// </summary>
    static bool hasLoaded = false;
    public static bool isChoosing = false;
    public static bool canSelect = true;
    public static float radius = 2f;
    

    Transform _trackTransform;
    Vector3 _offset;
    List<SelectSphere> _spheres = new List<SelectSphere>();
    const float rotateSpeed = 10f;
    bool rotate;
    public bool showing;
    Player _replacePlayer;
    Effect waitFor;

    Quaternion targetRotation = Quaternion.identity;


    /// <summary>
    /// Reports false when no ring has been revealed yet.
    /// </summary>
    public static bool isShowing { get { return myInstance == null ? false : myInstance.showing; } }

    public static void SetUnlocked(Unlocks setAs)
    {
        unlocked = setAs;
        Slot.current.unlockedCharacters = setAs;
        
        SaveLoad.Save();
    }

    /// <summary>
    /// Copies the unlock flags from the current save slot, saves, then rebuilds both lists from
    /// scratch in a fixed order (kid, duck, spheroid, lantern, house), which sets each character's
    /// index and its place around the ring. The old-fella prefab is loaded whatever the flags say
    /// and is kept out of the roster.
    /// </summary>
    public static void Load(bool forceReload = false)
    {
        if(!hasLoaded || forceReload)
        {
            unlocked = Slot.current.unlockedCharacters;
            SaveLoad.Save();

            unlockedPlayers.Clear();
            spherePrefabs.Clear();

            kidPrefab = LoadIfUnlocked(Unlocks.kid, ResourcePaths.kidPrefab);
            LoadIfUnlocked(Unlocks.duck, ResourcePaths.duckPrefab);
            LoadIfUnlocked(Unlocks.spheroid, ResourcePaths.spheroidPrefab);
            LoadIfUnlocked(Unlocks.lantern, ResourcePaths.lanternPrefab);
            LoadIfUnlocked(Unlocks.house, ResourcePaths.housePrefab);

            GameObject oldman = Resources.Load<GameObject>(ResourcePaths.oldFellaPrefab);
            oldmanPrefab = oldman.GetComponent<Player>();

            hasLoaded = true;
        }
    }

    /// <summary>
    /// Adding an unlock that is already held does nothing; otherwise the flag is saved and its
    /// prefab pair is appended at the end of the lists, so its index follows the ones already
    /// loaded rather than the Load order.
    /// </summary>
    public static void UnlockSingle(Unlocks unlock, string resourcePath)
    {
        if (!UnlockContains(unlocked, unlock))
        {
            SetUnlocked(unlocked | unlock);
            LoadIfUnlocked(unlock, resourcePath);
        }
    }

    public static void RevealSelf(Transform overTransform, Vector3 offset)
    {
        Load();

        // Both flags start true; ChooseCurrent clears canSelect so PickNext stops turning the ring
        // while the chosen effect plays.
        isChoosing = canSelect = true;
        // Physics stays asleep for the whole selection and is woken again by ReplacePlayer.
        Rigidbodies.SleepAll();

        // An existing CharacterSelect in the scene is reused, keeping the spheres it already
        // built; otherwise a new object is created to host it.
        CharacterSelect selectInstance = FindObjectOfType<CharacterSelect>();

        if(selectInstance == null)
        {
            GameObject instance = new GameObject();
            selectInstance = instance.AddComponent<CharacterSelect>();
            selectInstance.name = "CharacterSelect";
        }

        myInstance = selectInstance;
        myInstance.Initiate(overTransform, offset);
    }

    public static void ChooseCurrent(Player beingReplaced)
    {
        canSelect = false;
        // The index comes from activePlayer's type, which SetActive or PickNext set last.
        myInstance.Choose(GetCurrentIndex(activePlayer), beingReplaced);
    }

    public static void SetActive(Player current)
    {
        SetActive(GetCurrentIndex(current));
    }

    public static void SetActive(int index)
    {
        activePlayer = unlockedPlayers[index];
        if (myInstance != null)
        {
            myInstance.RotateTo(activePlayer);
            myInstance.SetActiveSphere(index);
        }
    }

    /// <summary>
    /// Each unlocked character needs two resources: its prefab at resourcePath and a sphere prefab
    /// at the same path plus the _Sphere suffix.
    /// </summary>
    static Player LoadIfUnlocked(Unlocks unlock, string resourcePath)
    {
        if(UnlockContains(unlocked, unlock))
        {
            GameObject loaded = Resources.Load<GameObject>(resourcePath);
            Player result = loaded.GetComponent<Player>();
            unlockedPlayers.Add(result);

            GameObject sphere = Resources.Load<GameObject>(resourcePath + "_Sphere");
            spherePrefabs.Add(sphere.GetComponent<SelectSphere>());

            return result;
        }

        return null;
    }

    /// <summary>
    /// True only when every bit of contains is set: with unlocked = kid | house, checking duck
    /// gives false and checking kid gives true.
    /// </summary>
    public static bool UnlockContains(Unlocks unlocks, Unlocks contains)
    {
        return (unlocks & contains) == contains;
    }

    /// <summary>
    /// Matches by runtime type rather than by instance, so a scene player and its prefab compare
    /// equal; with no match or an empty list the result falls back to 0.
    /// </summary>
    public static int GetCurrentIndex(Player current)
    {
        for (int i = 0; i < unlockedPlayers.Count; i++)
        {
            if (unlockedPlayers[i].GetType() == current.GetType())
            {
                return i;
            }
        }

        return 0;
    }

    public static Player PickNext(int dir)
    {
        return PickNext(activePlayer, dir);
    }

    public static Player PickNext(Player current, int dir)
    {
        if (canSelect)
        {
            int index = GetCurrentIndex(current);
            int next = index + dir;

            // Wraps around the ring by one step either way: with three characters, index 0 and dir
            // -1 give 2, and index 2 and dir 1 give 3 % 3 = 0.
            next = next < 0 ? unlockedPlayers.Count + next : next % unlockedPlayers.Count;

            SetActive(next);

            return activePlayer;
        }
        return null;
    }

    public static void ReplacePlayer(Player beingReplaced, Player replacementPrefab, bool wakeUpRigidbodies = true)
    {
        isChoosing = false;
        canSelect = true;

        if(wakeUpRigidbodies)
        {
            Rigidbodies.WakeUpAll();
        }

        // Choosing the character already in play leaves it untouched; otherwise the new instance
        // takes the old one's position and whatever Inherit copies before the old one is
        // destroyed.
        if (beingReplaced.GetType() != replacementPrefab.GetType())
        {
            Player result = Instantiate(replacementPrefab);
            result.transform.position = beingReplaced.transform.position;
            result.Inherit(beingReplaced);

            beingReplaced.DestroySelf();
        }
    }

    public static Quaternion GetRotation(Player current)
    {
        int currentIndex = GetCurrentIndex(current);
        // Turning the ring by (1 - i/n) * 360 + 180 degrees cancels sphere i's own angle of i/n *
        // 360 from InitiateSpheres, so the active sphere always ends at 180 degrees around Y. With
        // four characters and i = 1 the ring turns to 450, and 90 + 450 = 540, the same as 180.
        float angle = (1f - Mathf.Clamp01(((float)currentIndex) / unlockedPlayers.Count)) * 360f;
        
        return Quaternion.Euler(0f, angle + 180f, 0f);
    }

    /// <summary>
    /// Hides the spheres and stops Update without replacing the player, so ReplacePlayer is not
    /// reached from here.
    /// </summary>
    public static void Close()
    {
        if(myInstance != null)
        {
            myInstance.HideSpheres(true);
        }
        isChoosing = false;
    }

    void Initiate(Transform overTransform, Vector3 offset)
    {
        _trackTransform = overTransform;
        _offset = offset;

        SnapToPosition();
        CreateSpheres();
        InitiateSpheres();

        // Clearing waitFor keeps an effect left from an earlier choice from triggering a swap in
        // this session.
        waitFor = null;
        showing = true;
    }

    void SnapToPosition()
    {
        transform.position = _trackTransform.position + _offset;
    }

    void CreateSpheres()
    {
        // Starts at the current sphere count, so a reused instance only builds spheres for
        // characters unlocked since its last reveal.
        for(int i = _spheres.Count; i < unlockedPlayers.Count; i++)
        {
            SelectSphere sphere = Instantiate(spherePrefabs[i]);
            sphere.transform.parent = transform;
            sphere.transform.localPosition = Vector3.zero;
            _spheres.Add(sphere);
        }
    }

    void InitiateSpheres()
    {
        for(int i = 0; i < _spheres.Count; i++)
        {
            SelectSphere sphere = _spheres[i];
            
            // Spreads the spheres evenly around Y at radius; four spheres sit at 0, 90, 180 and
            // 270 degrees, each moving at 5 * radius toward its spot.
            float angle = ((float)i)/_spheres.Count * 360f;
            Vector3 target = Quaternion.Euler(0f, angle, 0f) * (Vector3.forward * radius);

            sphere.speed = 5f * radius;

            sphere.targetPosition = target;
            sphere.Reveal();
        }
    }

    public void SetActiveSphere(int index)
    {
        for (int i = 0; i < _spheres.Count; i++)
        {
            if (i == index)
            {
                _spheres[i].SetAsActive(true);
            }
            else
            {
                _spheres[i].SetAsActive(false);
            }
        }
    }

    /// <summary>
    /// The ring stays shown; Update watches the effect returned by the chosen sphere and performs
    /// the swap when it completes.
    /// </summary>
    public void Choose(int index, Player replacePlayer)
    {
        HideSpheres();
        SelectSphere selected = _spheres[index];
        waitFor = selected.Chosen();

        _replacePlayer = replacePlayer;
    }

    public void HideSpheres(bool forcedShutdown = false)
    {
        foreach(SelectSphere s in _spheres)
        {
            s.Hide();
        }

        if(forcedShutdown)
        {
            showing = false;
        }
    }

    public void RotateTo(Player p)
    {
        RotateTo(GetRotation(p));
    }

    public void RotateTo(Quaternion rotation)
    {
        targetRotation = rotation;
    }

    void Update()
    {
        if(showing)
        {
            // Eases the ring toward targetRotation at rotateSpeed each frame and keeps it pinned
            // to the tracked transform plus the offset.
            transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.deltaTime * rotateSpeed);

            SnapToPosition();

            if(waitFor != null)
            {
                if(waitFor.isComplete)
                {
                    showing = false;
                    // showing is cleared first so the swap runs once; the replacement is whatever
                    // activePlayer holds when the effect finishes.
                    ReplacePlayer(_replacePlayer, activePlayer);
                }
            }
        }
    }
}
