/*
 * Checks the sleep sequence on a spawned kid: the eyelids close, a dream fade leads to the
 * graveyard scene, and the eyes open again on transfer before control is handed back. Until steps
 * frames until its condition holds and returns how many it took; the frame ranges checked depend
 * on that. It also checks an ending fade that waits, goes black, saves and quits.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SleepTests : LevelTest
{
	[Fact]
	public void EyesCloseWhenSleepyDreamFadeToTheGraveyardAndOpenOnWakingGivingControlBack()
	{
		Kid kid = SpawnKid(Vector3.zero);
		CanvasEyes eyes = Object.FindObjectOfType<CanvasEyes>();
		UnityEngine.UI.Image fade = eyes.transform.Find("Canvas/Fade").GetComponent<UnityEngine.UI.Image>();
		Frames(2);
		kid.inTransition = true;
		kid.StartFeelingSleepy();
		Until(() => eyes.isAsleep);
		// −75 is the closed position of the upper eyelid and 500 the open one.
		Assert.Equal(-75, eyes.upperEyelid.anchoredPosition.y);
		Frames(3);
		Assert.True(fade.color.a > 0);
		Until(() => SceneManager.GetActiveScene().name == "graveyard", 60);
		Assert.Equal("graveyard", SceneManager.GetActiveScene().name);
		Assert.True(kid.inTransition);
		// Reporting the transfer starts the waking. The eyelids are still closed right after, then
		// open within 40 to 119 frames, and only then is control returned.
		kid.HasBeenTransferred(true);
		Assert.Equal(-75, eyes.upperEyelid.anchoredPosition.y);
		Assert.InRange(Until(() => eyes.upperEyelid.anchoredPosition.y == 500, 120), 40, 119);
		Assert.False(kid.inTransition);
	}

	[Fact]
	public void WakingMayKeepThePlayerInTransition()
	{
		Kid kid = SpawnKid(Vector3.zero);
		CanvasEyes eyes = Object.FindObjectOfType<CanvasEyes>();
		kid.inTransition = true;
		kid.StartFeelingSleepy();
		Frames(60);
		Assert.True(eyes.upperEyelid.anchoredPosition.y < 500);
		// Passing false opens the eyes fully but leaves the kid in transition.
		kid.StopFeelingSleepy(false);
		Frames(60);
		Assert.Equal(500, eyes.upperEyelid.anchoredPosition.y);
		Assert.True(kid.inTransition);
	}

	[Fact]
	public void EndFadeWaitsFadesToBlackSavesAndQuits()
	{
		Kid kid = SpawnKid(Vector3.zero);
		kid.inTransition = true;
		Slot.current = new Slot();
		Make<EndFade>(Vector3.zero);
		Frames(1);
		// On its first frame the ending fade turns off the camera's own fade and releases the kid.
		Assert.False(Object.FindObjectOfType<PlayerCamera>().GetComponent<CanvasFade>().enabled || kid.inTransition);
		UnityEngine.UI.Image dream = GameObject.Find("DreamFade").GetComponent<UnityEngine.UI.Image>();
		// The dream image stays clear for eight seconds, then fades to black for about four more
		// before quit is requested, and by then the save file has been written.
		Frames(8 * 60);
		Assert.Equal(0, dream.color.a);
		Assert.InRange(Until(() => Application.quitRequested), 3.9f * 60, 4.1f * 60);
		Assert.Equal(1, dream.color.a);
		Assert.True(File.Exists(Path.Combine(dataPath, "entry.diary")));
	}
}
