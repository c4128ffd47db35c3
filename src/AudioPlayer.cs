/*
 * Plays clips from a list on one AudioSource by name, index, random draw or sequence, and queues
 * sounds that start after another clip ends or after a set time. Each queue and each fade is
 * driven through the AudioUpdate delegate, which Update invokes every frame. Handlers are added
 * when work begins and removed when it ends, so an idle player runs only Empty. Awake must run
 * before any playback, because it builds the ready and used lists and both queues. DelayedSound
 * holds one queued clip's settings and its start time.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioPlayer : MonoBehaviour 
{
	public bool playOnAwake;
	public List<AudioClip> clips;
	/// <summary>
	/// Random draws come from readyClips, and each drawn clip waits in usedClips until it is
	/// recycled.
	/// </summary>
	List<AudioClip> usedClips;
	List<AudioClip> readyClips;
    List<DelayedSound> clipDelayedSounds;
    List<DelayedSound> timeDelayedSounds;
    public AudioSource audioSrc;
    AudioClip lastClip;
    delegate void Updater();
    /// <summary>
    /// This is a multicast per-frame callback; it starts as Empty so Update can always invoke it
    /// without a null check.
    /// </summary>
    Updater AudioUpdate;
    public bool useRandomPitch;
    public float minPitch = 0.5f;
    public float maxPitch = 1;
    public bool allowPlayOverride = true;

    void Awake()
    {
        AudioUpdate = Empty;
        usedClips = new List<AudioClip>();
        // This is a copy, so draws that remove from readyClips leave clips intact.
        readyClips = new List<AudioClip>(clips);
        clipDelayedSounds = new List<DelayedSound>();
        timeDelayedSounds = new List<DelayedSound>();
        if (audioSrc == null) { audioSrc = GetComponent<AudioSource>(); }
        if (playOnAwake)
            PlayRandomSound(0.2f);
    }

    /// <summary>
    /// Builds a new scene object that carries only an AudioSource and no AudioPlayer; nothing in
    /// this class destroys that object later.
    /// </summary>
    public static AudioSource CreateStandaloneSource(AudioClip clip, Vector3 position, float volume = 1, float pitch = 1, bool loop = false, bool playOnAwake = true)
    {
        GameObject go = new GameObject();
        go.transform.position = position;
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        source.pitch = pitch;
        source.loop = loop;
        if (playOnAwake == true){ source.Play(); }
        return source;
    }

    void Empty(){ }

    public void DestroyOnCompletion()
    {
        AudioUpdate += DestroyOnComplete;
    }

    /// <summary>
    /// This is checked every frame once subscribed, and it destroys the whole object as soon as the
    /// source is not playing, even if it never started.
    /// </summary>
    void DestroyOnComplete()
    {
        if (audioSrc.isPlaying == false){ Destroy(gameObject); }
    }

    public void AssignAudioSource(AudioSource src)
    {
        audioSrc = src;
    }

    AudioClip GetClipByName(string clipName)
    {
        foreach (AudioClip a in clips) { if (a.name == clipName){ return a; } }
        return null;
    }

    public float GetPitch()
    {
        if (useRandomPitch == true) { return Random.Range(minPitch, maxPitch); }
        return audioSrc.pitch;
    }

    public void PlaySound(string clipName, float volume = 1, ulong delay = 0)
    {
        AudioClip clip = GetClipByName(clipName);
        if (clip != null){ PlaySound(clip, volume, delay); }
    }

    public void PlaySound(AudioClip clip, float volume = 1, ulong delay = 0)
    { 
        // When overriding is off and the source is busy, the call does nothing, so volume,
        // lastClip and queued delays stay as they were.
        if (allowPlayOverride == true || audioSrc.isPlaying == false)
        { 
            audioSrc.volume = volume;
            audioSrc.pitch = GetPitch();
            audioSrc.clip = clip;
            // AudioSource.Play(ulong) counts the delay in samples at 44100 Hz, not in seconds; for
            // example, 44100 waits one second.
            audioSrc.Play(delay);
            lastClip = clip;
			// Any clip that actually starts cancels queued sounds flagged removeOnClipChange.
			RemoveChangeWearyDelays();
        }
    }

    public void PlaySound(int index, float volume = 1)
    {
        if (index < clips.Count && index >= 0)
        {
            PlaySound(clips[index], volume);
        }
        else{ Debug.LogError("Audio Clip index out of range"); }
    }

    public void Stop() { audioSrc.Stop(); }

    public AudioClip GetRandomClip()
    {
        int clipIndex = Random.Range(0, clips.Count);
        return clips[clipIndex];
    }

    /// <summary>
    /// Needs at least one ready clip. With clips A, B and C: drawing B leaves ready [A,C] and used
    /// [B]. Drawing A then leaves ready [C], which is below 2, so ReadyUsedClips(1) moves A and B
    /// back, giving ready [C,A,B].
    /// </summary>
    public void PlayRandomSound(float volume = 1, ulong delay = 0)
    {
        int clipIndex = Random.Range(0, readyClips.Count);
        AudioClip clip = readyClips[clipIndex];
        PlaySound(clip, volume, delay);
        usedClips.Add(clip);
        readyClips.RemoveAt(clipIndex);

        if (readyClips.Count < 2){ ReadyUsedClips(1); }
    }

    public void PlaySoundSequentially(int direction = 1, float volume = 1)
    {
        // With no prior clip the base index is 0, so direction 1 starts at clips[1]. A lastClip
        // not in clips gives IndexOf -1, so it plays clips[0]. Going back with -1 from index 0
        // wraps to Count-1.
        int lastNum = lastClip != null ? clips.IndexOf(lastClip) : 0;
        int newNum = lastNum + direction;
        newNum = newNum < 0 ? clips.Count + newNum : newNum % clips.Count;
        PlaySound(clips[newNum], volume);
    }

    /// <summary>
    /// Returns null and queues nothing when either name is not in clips.
    /// </summary>
    public DelayedSound PlaySoundAfterClip(string clipName, string priorClipName, float volume = 1, ulong delay = 0, bool removeIfClipChange = false)
    {
        AudioClip clip = GetClipByName(clipName);
        AudioClip priorClip = GetClipByName(priorClipName);
        if (clip != null && priorClip != null){ return PlaySoundAfterClip(clip, priorClip, volume, delay, removeIfClipChange); }
        return null;
    }

    public DelayedSound PlaySoundAfterClip(AudioClip clip, AudioClip priorClip, float volume = 1, ulong delay = 0, bool removeIfClipChange = false)
    {
        DelayedSound dSound = new DelayedSound();
        dSound.clip = clip;
        dSound.priorClip = priorClip;
        dSound.volume = volume;
        dSound.delay = delay;
        dSound.removeOnClipChange = removeIfClipChange;
        clipDelayedSounds.Add(dSound);

        // The checker subscribes only when the queue grows from empty to one entry, and
        // RemoveDelay unsubscribes it when the queue empties, so each queue has at most one
        // subscription.
        if (clipDelayedSounds.Count == 1){ AudioUpdate += CheckClipDelays; }
        return dSound;
    } 

    public DelayedSound PlaySoundAfterTime(string clipName, float timeDelay, float volume = 1)
    {
        AudioClip clip = GetClipByName(clipName);
        if (clip != null){ return PlaySoundAfterTime(clip, timeDelay, volume); }
        return null;
    }

    public DelayedSound PlaySoundAfterTime(AudioClip clip, float timeDelay, float volume = 1)
    {
        DelayedSound dSound = new DelayedSound();
        dSound.clip = clip;
        dSound.volume = volume;
        dSound.SetTimeDelay(timeDelay);
        timeDelayedSounds.Add(dSound);

        // This follows the same subscribe-on-first-entry rule as the clip queue.
        if (timeDelayedSounds.Count == 1){ AudioUpdate += CheckTimedDelays; }
        return dSound;
    }
 
    void ReadyUsedClips(int count)
    {
        // The count is clamped to the last used index. A count of 1 moves two clips when two or
        // more are used, and one clip when only one is used. With none used, the clamp gives -1
        // and the loop does nothing.
        count = Mathf.Clamp(count, 0, usedClips.Count - 1);

        // Walking downward means RemoveAt never shifts the lower indices that are still to be
        // read.
        for (int i = count; i >= 0; i--)
        {
            readyClips.Add(usedClips[i]);
            usedClips.RemoveAt(i);
        }
    }

    void ReadyAllClips()
    {
        usedClips.Clear();
        readyClips.Clear();
        foreach (AudioClip a in clips) { readyClips.Add(a); }
    }

    /// <summary>
    /// Added clips go straight into the random pool as well as into the main list.
    /// </summary>
    public void AddClips(params AudioClip[] addClips)
    {
        foreach (AudioClip a in addClips)
        {
            clips.Add(a);
            readyClips.Add(a);
        }
    }
    void RemoveChangeWearyDelays()
	{
		// The loop walks backwards, so removing index i leaves the indices still to visit in
		// place.
		for (int i = clipDelayedSounds.Count -1; i >= 0; i --)
		{
			DelayedSound dSound = clipDelayedSounds[i];
			if (dSound.removeOnClipChange == true){ RemoveDelay(i, ref clipDelayedSounds, CheckClipDelays); }
		}
	}

    void CheckClipDelays()
    {
        // Waits for the source to stop, then starts only the first queued sound whose priorClip is
        // the clip the source last held.
        if (audioSrc.isPlaying == false)
        {
            for (int i = 0; i <= clipDelayedSounds.Count - 1; i++)
            {
                DelayedSound dSound = clipDelayedSounds[i];
                if (dSound.priorClip == audioSrc.clip)
                {
                    // The entry is removed before PlaySound, because PlaySound can drop flagged
                    // entries from this same list, which would make index i point at a different
                    // entry.
                    RemoveDelay(i, ref clipDelayedSounds, CheckClipDelays);
                    PlaySound(dSound.clip, dSound.volume, dSound.delay);
                    // This is set after Play, so each chained sound sets looping from its own
                    // flag, which is false by default.
                    audioSrc.loop = dSound.looping;
                    break;
                }
            }
        }
    }

    void CheckTimedDelays()
    {
        // The scan runs backwards, and only the first due entry found is played each frame, so
        // several due sounds start on successive frames.
        for (int i = timeDelayedSounds.Count - 1; i >= 0; i--)
        {
            DelayedSound dSound = timeDelayedSounds[i];
            if (dSound.TimeDelayComplete() == true)
            {
                PlaySound(dSound.clip, dSound.volume);
                audioSrc.loop = dSound.looping;
                RemoveDelay(i, ref timeDelayedSounds, CheckTimedDelays);
                break;
            }
        }
    }

    void RemoveDelay(int index, ref List<DelayedSound> fromList, Updater relevantUpdater)
    {
        fromList.RemoveAt(index);
        // Once a queue is empty, its checker leaves AudioUpdate, so it stops running each frame.
        if (fromList.Count == 0) { AudioUpdate -= relevantUpdater; }
    }

    public void StartFade(float target, float duration, bool stopOnComplete = false)
    {
        // Removing before adding keeps a single Fade subscription when a fade restarts, and the
        // new fade starts from the current volume.
        AudioUpdate -= Fade;
        AudioUpdate += Fade;
        startVolume = audioSrc.volume;
        fadeStart = Time.time;
        fadeTarget = target;
        fadeDuration = duration;
        fadeStopsAudio = stopOnComplete;
    }

    float fadeTarget = 1;
    float fadeDuration = 1;
    float startVolume = 1;
    float fadeStart;
    bool fadeStopsAudio;

    void Fade()
    {
        // The fade is linear; for example, from 0.2 to 1 over 0.75 s, after 0.375 s delta is 0.5
        // and volume is 0.6.
        float delta = Mathf.Clamp01((Time.time - fadeStart) / fadeDuration);
        audioSrc.volume = startVolume + (delta * (fadeTarget - startVolume));
        // Once the duration has passed, the clamp makes delta exactly 1, which ends the fade and
        // unsubscribes it.
        if (delta == 1)
        {
            if (fadeStopsAudio == true){ audioSrc.Stop(); }
            AudioUpdate -= Fade;
        }
    }

	void Update () 
	{
        AudioUpdate();
    }
}

/// <summary>
/// Holds the settings for one queued sound; time-based entries also keep their start time.
/// </summary>
public class DelayedSound
{
    public float volume = 1;
    public AudioClip clip;
    public AudioClip priorClip;
    public ulong delay;
    public bool removeOnClipChange;
    public bool looping;

    public float _timeDelay = 1;
    public float _delayStart;

    public void SetTimeDelay(float timeDelay)
    {
        _timeDelay = timeDelay;
        _delayStart = Time.time;
    }

    public bool TimeDelayComplete()
    {
        // The sound is due once game time since SetTimeDelay reaches the delay; for example, set
        // at 10 s with 3.2 s, it is due from 13.2 s.
        return Time.time - _delayStart >= _timeDelay;
    }
}
