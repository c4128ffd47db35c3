/*
 * Exercises AudioPlayer, its queue of sounds after clips or after times, fades, standalone sources
 * and the components that drive it: a trigger, a random interval, volume by distance along an
 * axis, and animation events. Each test builds a player through Build, whose clip lengths set when
 * playback ends, then steps frames and reads the AudioSource's clip, volume, pitch and isPlaying.
 * Timings are checked a few frames either side of the moment a clip or wait runs out.
 */
using Math = System.Math;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AudioTests : GameTest
{
	/// <summary>An AudioPlayer with its source and clips of the given seconds, set before Awake as a scene holds it.</summary>
	static AudioPlayer Build(float seconds, params string[] names)
	{
		GameObject go = new GameObject("audio");
		// The object starts inactive so AudioPlayer's Awake, which runs on SetActive(true), sees
		// the AudioSource and every clip already in place.
		go.SetActive(false);
		go.AddComponent<AudioSource>();
		AudioPlayer ap = go.AddComponent<AudioPlayer>();
		// Each clip is mono at 44100 Hz with seconds times 44100 samples, so it plays for exactly
		// the seconds given.
		foreach (string n in names) ap.clips.Add(AudioClip.Create(n, (int)(seconds * 44100), 1, 44100, false));
		go.SetActive(true);
		return ap;
	}

	static string Playing(AudioPlayer ap) { return ap.audioSrc.isPlaying ? ap.audioSrc.clip.name : null; }

	[Fact]
	public void PlaysByNameAndIndexAndAnIndexOutOfRangeOnlyLogs()
	{
		AudioPlayer ap = Build(0.5f, "a", "b");
		ap.PlaySound("b", 0.5f);
		Frames(1);
		Assert.Equal("b", Playing(ap));
		Assert.Equal(0.5f, ap.audioSrc.volume);
		ap.PlaySound(0);
		Assert.Equal("a", Playing(ap));
		List<string> logs = new List<string>();
		System.Action<string> log = logs.Add;
		Debug.logged += log;
		ap.PlaySound(2);
		ap.PlaySound("none");
		Debug.logged -= log;
		// Only the index out of range logs; an unknown name plays nothing and logs nothing, and a
		// stays on.
		Assert.Equal(new[] { "Audio Clip index out of range" }, logs);
		Assert.Equal("a", Playing(ap));
		Frames(31);
		// a began within the first frame, so 31 more frames, about 0.52 s, take it past its 0.5 s
		// end.
		Assert.Null(Playing(ap));
	}

	[Fact]
	public void RandomSoundsNeverRepeatTheLastClipAndTakeARandomPitch()
	{
		Random.InitState(7);
		AudioPlayer ap = Build(0.1f, "a", "b", "c", "d");
		ap.useRandomPitch = true;
		List<string> played = new List<string>();
		HashSet<float> pitches = new HashSet<float>();
		for (int i = 0; i < 20; i++)
		{
			ap.PlayRandomSound();
			Frames(1);
			played.Add(Playing(ap));
			pitches.Add(ap.audioSrc.pitch);
			Assert.InRange(ap.audioSrc.pitch, 0.5f, 1f);
		}
		// No clip follows itself, yet all four turn up over the twenty plays.
		for (int i = 1; i < played.Count; i++) Assert.NotEqual(played[i - 1], played[i]);
		Assert.Equal(4, new HashSet<string>(played).Count);
		Assert.True(pitches.Count > 10);
	}

	[Fact]
	public void SequenceWrapsAroundBothWays()
	{
		AudioPlayer ap = Build(0.5f, "a", "b", "c");
		ap.PlaySound(2);
		ap.PlaySoundSequentially(1, 0.3f);
		// From index 2, one step forward wraps to index 0 at volume 0.3; backward from 0 then
		// wraps to the last clip.
		Assert.Equal("a", ap.audioSrc.clip.name);
		Assert.Equal(0.3f, ap.audioSrc.volume);
		ap.PlaySoundSequentially(-1);
		Assert.Equal("c", ap.audioSrc.clip.name);
		ap.PlaySoundSequentially(-1);
		Frames(1);
		Assert.Equal("b", Playing(ap));
	}

	[Fact]
	public void SoundAfterAClipPlaysWhenThatClipEndsAndOthersMarkedDropOnTheChange()
	{
		AudioPlayer ap = Build(0.5f, "a", "b");
		ap.PlaySound("a");
		// b is queued after a ends at volume 0.7 and a after b; both carry true in the last
		// argument.
		ap.PlaySoundAfterClip("b", "a", 0.7f, 0, true);
		ap.PlaySoundAfterClip("a", "b", 1, 0, true);
		Frames(20);
		Assert.Equal("a", Playing(ap));
		Frames(15);
		// a ends at 0.5 s, between frame 20 and frame 35, and b starts at its queued volume.
		Assert.Equal("b", Playing(ap));
		Assert.Equal(0.7f, ap.audioSrc.volume);
		Frames(35);
		// Nothing follows b: the a-after-b entry was dropped on the change to b, so b ends 0.5 s
		// later and the source falls silent.
		Assert.Null(Playing(ap));
		// The sound that comes due leaves the queue even when the play drops an earlier entry.
		ap.PlaySound("a");
		ap.PlaySoundAfterClip("a", "b", 1, 0, true);
		ap.PlaySoundAfterClip("b", "a");
		Frames(35);
		Assert.Equal("b", Playing(ap));
		ap.PlaySound("a");
		Frames(35);
		// Playing a again brings no b, since the entry that fired is gone.
		Assert.Null(Playing(ap));
	}

	[Fact]
	public void SoundAfterATimePlaysOnceTheTimeHasPassed()
	{
		AudioPlayer ap = Build(0.5f, "a");
		ap.PlaySoundAfterTime("a", 0.5f, 0.3f);
		Frames(25);
		// 25 frames, about 0.42 s, is short of the 0.5 s wait; 35 frames is past it.
		Assert.False(ap.audioSrc.isPlaying);
		Frames(10);
		Assert.Equal("a", Playing(ap));
		Assert.Equal(0.3f, ap.audioSrc.volume);
	}

	[Fact]
	public void FadesMoveTheVolumeOverTheirDurationAndMayStop()
	{
		AudioPlayer ap = Build(10, "a");
		ap.PlaySound("a");
		ap.StartFade(0.5f, 0.5f);
		Frames(15);
		// A quarter second into the half-second fade from full volume to 0.5 gives 0.75.
		Assert.Equal(0.75f, ap.audioSrc.volume, 2);
		Frames(20);
		// Past its end the fade holds exactly its target and the clip keeps playing.
		Assert.Equal(0.5f, ap.audioSrc.volume);
		Assert.True(ap.audioSrc.isPlaying);
		ap.StartFade(0, 0.25f, true);
		Frames(20);
		// With true the fade stops the source on reaching 0, here within 20 frames of a 0.25 s
		// fade.
		Assert.Equal(0f, ap.audioSrc.volume);
		Assert.False(ap.audioSrc.isPlaying);
	}

	[Fact]
	public void WithoutPlayOverrideAPlayingSoundIsNotCutIn()
	{
		AudioPlayer ap = Build(0.5f, "a", "b");
		ap.allowPlayOverride = false;
		ap.PlaySound("a");
		Frames(10);
		ap.PlaySound("b");
		Assert.Equal("a", Playing(ap));
		Frames(25);
		ap.PlaySound("b");
		// 35 frames after a began it has ended, so b is no longer refused.
		Assert.Equal("b", Playing(ap));
	}

	[Fact]
	public void StandaloneSourcePlaysItsClipAtAPlace()
	{
		AudioClip clip = AudioClip.Create("death", 22050, 1, 44100, false);
		// The clip is 22050 samples at 44100 Hz, 0.5 s; stopping before 25 frames fits the last
		// number, 1.5, speeding playback: 0.5 over 1.5 is 0.33 s, 20 frames.
		AudioSource s = AudioPlayer.CreateStandaloneSource(clip, new Vector3(1, 2, 3), 0.65f, 1.5f);
		Assert.Equal(new Vector3(1, 2, 3), s.transform.position);
		Assert.Same(clip, s.clip);
		Assert.Equal(0.65f, s.volume);
		Frames(15);
		Assert.True(s.isPlaying);
		Frames(10);
		Assert.False(s.isPlaying);
		Assert.False(AudioPlayer.CreateStandaloneSource(clip, Vector3.zero, playOnAwake: false).isPlaying);
	}

	[Fact]
	public void AudioTriggerPlaysOnEnterAndExitForListedLayersOnly()
	{
		AudioPlayer ap = Build(0.1f, "a", "b");
		ap.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		AudioTrigger t = ap.gameObject.AddComponent<AudioTrigger>();
		t.onlySelectLayers = true;
		t.layers = new List<string> { "Player" };
		Rigidbody other = Make<Rigidbody>(new Vector3(5, 0, 0));
		other.useGravity = false;
		other.gameObject.AddComponent<BoxCollider>();
		// One frame lets the physics step see the body outside the trigger before it moves in.
		Frames(1);
		other.position = Vector3.zero;
		Frames(1);
		Assert.False(ap.audioSrc.isPlaying);
		other.position = new Vector3(5, 0, 0);
		Frames(1);
		// On the default layer entering and leaving play nothing, as only Player is listed.
		Assert.False(ap.audioSrc.isPlaying);
		other.gameObject.layer = LayerMask.NameToLayer("Player");
		other.position = Vector3.zero;
		Frames(1);
		Assert.True(ap.audioSrc.isPlaying);
		Frames(10);
		other.position = new Vector3(5, 0, 0);
		Frames(1);
		// The first 0.1 s sound ended during the 10 frames, so playing after the exit shows the
		// exit started a fresh sound.
		Assert.True(ap.audioSrc.isPlaying);
	}

	[Fact]
	public void IntervalPlaysAtRandomWaitsBetweenMinAndMax()
	{
		Random.InitState(11);
		AudioPlayer ap = Build(0.05f, "a", "b");
		Audio_Interval iv = ap.gameObject.AddComponent<Audio_Interval>();
		iv.minWait = 1; iv.maxWait = 2; iv.minVolume = 0.5f;
		List<float> starts = new List<float>();
		// 600 frames is 10 s; waits of 1 to 2 s allow between 5 and 10 starts.
		for (int i = 0; i < 600; i++)
		{
			bool was = ap.audioSrc.isPlaying;
			Frames(1);
			if (ap.audioSrc.isPlaying && !was) starts.Add(Time.time);
			Assert.InRange(ap.audioSrc.volume, 0.5f, 1f);
		}
		Assert.InRange(starts.Count, 5, 10);
		HashSet<float> waits = new HashSet<float>();
		for (int i = 1; i < starts.Count; i++) waits.Add((float)Math.Round(starts[i] - starts[i - 1], 2));
		// Waits are rounded to hundredths; the upper bound 2.02 allows for a start landing on the
		// next 1/60 s frame.
		foreach (float w in waits) Assert.InRange(w, 1f, 2.02f);
		Assert.True(waits.Count > 2);
	}

	[Fact]
	public void AxisControlledVolumeFollowsThePlayersDistanceAlongItsAxis()
	{
		AudioSource src = Make<AudioSource>(Vector3.zero);
		src.volume = 0.8f;
		src.gameObject.AddComponent<AxisControlledVolume>();
		GameObject kid = Object.Instantiate(Resources.Load<GameObject>("Players/KidPrefab"));
		kid.transform.position = new Vector3(55, 0, 30);
		Frames(1);
		Assert.Equal((1 - 45 / 90f) * 0.8f, src.volume, 3);
		kid.transform.position = new Vector3(-5, 0, 0);
		Frames(1);
		// At x -5 the source is back to the 0.8 it was set to, so that first volume stays the base
		// the factor scales.
		Assert.Equal(0.8f, src.volume, 3);
		kid.transform.position = new Vector3(120, 0, 0);
		Frames(1);
		// Beyond the far end at x 120 the factor is clamped to 0.
		Assert.Equal(0f, src.volume);
	}

	[Fact]
	public void AnimationSoundsPlayOnlyWhileCanPlay()
	{
		AudioPlayer ap = Build(0.5f, "step_a", "step_b");
		PlayAudioFromAnimation anim = Make<PlayAudioFromAnimation>(Vector3.zero);
		anim.audioPlayer = ap;
		anim.canPlay = false;
		anim.PlaySound(0.4f);
		anim.PlaySndSequentially(0.4f);
		Frames(1);
		Assert.False(ap.audioSrc.isPlaying);
		anim.canPlay = true;
		anim.PlaySound(0.4f);
		Frames(1);
		Assert.True(ap.audioSrc.isPlaying);
		Assert.Equal(0.4f, ap.audioSrc.volume);
		string first = ap.audioSrc.clip.name;
		anim.PlaySndSequentially(0.6f);
		// PlaySndSequentially moves on from the clip PlaySound chose, at its own volume.
		Assert.NotEqual(first, Playing(ap));
		Assert.Equal(0.6f, ap.audioSrc.volume);
	}
}
