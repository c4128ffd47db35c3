/*
 * Checks the small per-frame motion and effect components by building each on a bare object,
 * stepping frames and comparing transforms, colors, material values or timers with values worked
 * out from elapsed time. The expected numbers treat each frame as 1/60 s, so Frames(60) is one
 * second. Tests that draw random values seed Random first, and where a min and max are set equal
 * the draw is fixed outright. Destroyed components are checked through Unity's object-to-bool
 * conversion, which is false once the object is gone.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AmbientMotionTests : GameTest
{
	/// <summary>
	/// Compares by distance rather than per axis, so the tolerance bounds the whole error vector;
	/// the message prints both vectors on failure.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
	{
		Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + ", was " + actual);
	}

	/// <summary>
	/// Gives the total turn in degrees away from no rotation, whatever the axis; unlike
	/// localEulerAngles it stays a plain number once a turn on X passes 90 degrees, where the Euler
	/// form is rewritten with Y and Z at 180.
	/// </summary>
	static float Turned(Transform t) { return Quaternion.Angle(Quaternion.identity, t.localRotation); }

	[Fact]
	public void SpinTurnsByItsRatePerSecond()
	{
		Spin spin = Make<Spin>(Vector3.zero), tumble = Make<Spin>(Vector3.zero);
		spin.rate = new Vector3(0, 90, 0);
		tumble.rate = new Vector3(90, 0, 0);
		Frames(60);
		Assert.Equal(90f, spin.transform.localEulerAngles.y, 1);
		// Past 90 degrees on X the turn goes on.
		Frames(30);
		// 90 frames is 1.5 s, and 1.5 s at 90 degrees a second is 135 degrees.
		Assert.Equal(135f, Turned(tumble.transform), 1);
	}

	[Fact]
	public void WobbleRocksAroundItsStartRotationBySine()
	{
		Wobble w = Make<Wobble>(Vector3.zero);
		w.magnitude = new Vector3(0, 0, 30);
		Frames(45);
		// 45 frames is 0.75 s; the expectation takes the sine's argument as 1.5 there, which is 2
		// per second with the rate left unset, giving 30 times sin(1.5), about 29.9 on Z.
		Assert.Equal(30 * Mathf.Sin(1.5f), w.transform.localEulerAngles.z, 1);
	}

	[Fact]
	public void SinPositionSwingsAroundTheStartPosition()
	{
		SinPosition s = Make<SinPosition>(new Vector3(1, 2, 3));
		s.magnitude = new Vector3(0, 2, 0);
		s.rate = new Vector3(0, Mathf.PI, 0);
		Frames(30);
		// A rate of pi gives a full wave every 2 s; at 0.5 s sin is 1, so Y sits 2 above its start
		// of 2, at 4.
		Near(new Vector3(1, 4, 3), s.transform.position);
		Frames(30);
		Near(new Vector3(1, 2, 3), s.transform.position);
	}

	[Fact]
	public void SinScaleAbsoluteReturnsAfterHalfAWaveWhileRelativeAccumulates()
	{
		SinScale abs = Make<SinScale>(Vector3.zero), rel = Make<SinScale>(Vector3.zero);
		rel.absolute = false;
		foreach (SinScale s in new[] { abs, rel }) { s.magnitude = Vector3.right; s.rate = Vector3.right * Mathf.PI; }
		Frames(30);
		// Absolute: 1 plus sin(pi times 0.5) gives 2 at half a second, and at one second sin(pi)
		// is 0, so the scale is back to 1.
		Assert.Equal(2f, abs.transform.localScale.x, 2);
		Frames(30);
		Assert.Equal(1f, abs.transform.localScale.x, 2);
		// 1% of the sine added each frame: 0.01 * sum of sin(k pi / 60) for k = 1..60.
		Assert.Equal(1.382f, rel.transform.localScale.x, 2);
		// Magnitude is only on X, so Y is untouched and compared exactly.
		Assert.Equal(1f, rel.transform.localScale.y);
	}

	[Fact]
	public void ScaleFlipMirrorsXAfterEachRandomWait()
	{
		Random.InitState(3);
		ScaleFlip f = Make<ScaleFlip>(Vector3.zero);
		f.flipWaitMin = 0.45f; f.flipWaitMax = 0.55f;
		// Waits of 0.45 to 0.55 s are 27 to 33 frames, so by frame 40 exactly one flip has come;
		// the second cannot come before frame 54.
		Frames(40);
		Near(new Vector3(-1, 1, 1), f.transform.localScale);
		Frames(35);
		// By frame 75 the second flip (frame 54 to 66) has come and the third (frame 81 at the
		// earliest) has not, so X is back to 1.
		Near(Vector3.one, f.transform.localScale);
	}

	[Fact]
	public void MoveAndDestroyDriftsShrinksAndDiesAtTheEndOfItsLife()
	{
		MoveAndDestroy m = Make<MoveAndDestroy>(Vector3.zero);
		m.life = 1; m.moveRate = Vector3.up;
		Frames(31);
		Near(new Vector3(0, 31 / 60f, 0), m.transform.position);
		Assert.Equal(0.5f, m.transform.localScale.x, 2);
		Frames(35);
		// 66 frames is 1.1 s, past the life of 1, so the object has been destroyed.
		Assert.False(m);
	}

	[Fact]
	public void MoveAndReturnSnapsBackOnReachingItsTarget()
	{
		MoveAndReturn m = Make<MoveAndReturn>(Vector3.zero);
		m.moveDistance = new Vector3(2, 0, 0);
		Frames(60);
		Assert.Equal(1f, m.transform.position.x, 2);
		Frames(65);
		// It reached x 2 at 2 s and snapped back to its start, then moved on for about 5 frames,
		// roughly 0.08.
		Assert.InRange(m.transform.position.x, 0f, 0.1f);
	}

	[Fact]
	public void GrowAndDestroyWidensFadesInAndDies()
	{
		SpriteRenderer sr = Make<SpriteRenderer>(Vector3.zero);
		GrowAndDestroy g = sr.gameObject.AddComponent<GrowAndDestroy>();
		Frames(31);
		// X and Z grow by 5 a second from 1, so 31 frames give 1 plus 5 times 31/60, about 3.58; Y
		// stays 1.
		Near(new Vector3(1 + 5 * 31 / 60f, 1, 1 + 5 * 31 / 60f), g.transform.localScale);
		Assert.Equal(0.5f / 3, sr.color.a, 2);
		Frames(155);
		// 186 frames in all, 3.1 s, and the object is gone.
		Assert.False(g);
	}

	[Fact]
	public void AlwaysFaceKeepsItsWorldDirectionUnderATurnedParent()
	{
		Transform parent = new GameObject("parent").transform;
		parent.rotation = Quaternion.Euler(0, 90, 0);
		AlwaysFace f = Make<AlwaysFace>(Vector3.zero);
		f.transform.parent = parent;
		Frames(1);
		Near(Vector3.back, f.transform.forward);
	}

	[Fact]
	public void AlignToParentPointsRightAwayFromTheParentOnTheFlat()
	{
		Transform parent = new GameObject("parent").transform;
		AlignToParent a = Make<AlignToParent>(new Vector3(0, 5, 3));
		a.transform.parent = parent;
		Frames(1);
		// The flat direction from parent to child, (0, 5, 3) with Y dropped, is +Z, and the
		// child's right axis is turned onto it.
		Near(Vector3.forward, a.transform.right);
	}

	[Fact]
	public void FlowerTwistsOneWayThenBackAfterItsWait()
	{
		Random.InitState(5);
		Flower f = Make<Flower>(Vector3.zero);
		// With min and max equal the twist is exactly 60 degrees about Y whatever the random draw.
		f.twistMin = f.twistMax = Vector3.up * 60;
		Frames(20);
		Assert.Equal(60f, Turned(f.transform), 1);
		Assert.NotNull(f.GetComponent<Waiter>());
		Frames(50);
		Assert.Equal(0f, Turned(f.transform), 1);
	}

	[Fact]
	public void GrassBendsAndStretchesMidTwistAndRestsAfter()
	{
		Random.InitState(5);
		Grass g = Make<Grass>(Vector3.zero);
		g.twistMin = g.twistMax = Vector3.up * 60;
		g.twistDuration = 2;
		Frames(30);
		Assert.Equal(0f, Turned(g.transform), 1);
		Frames(61);
		Assert.Equal(60f, Turned(g.transform), 0);
		Assert.Equal(2f, g.transform.localScale.y, 2);
		Frames(70);
		Assert.Equal(0f, Turned(g.transform), 0);
		Assert.Equal(1f, g.transform.localScale.y, 2);
	}

	[Fact]
	public void StarFootGoesThroughItsFourStatesInTurn()
	{
		Spin spin = Make<Spin>(Vector3.zero);
		SpriteRenderer sr = spin.gameObject.AddComponent<SpriteRenderer>();
		StarFoot foot = spin.gameObject.AddComponent<StarFoot>();
		// Awake has already lifted the foot 25 above its start and made its material fully
		// transparent.
		Assert.Equal(25f, foot.transform.position.y);
		Assert.Equal(0f, sr.material.color.a);
		Frames(246);
		Assert.Equal(StarFoot.FootState.planting, foot.footState);
		Assert.InRange(foot.transform.position.y, 1f, 24f);
		Frames(10);
		Assert.Equal(StarFoot.FootState.grounded, foot.footState);
		Near(Vector3.zero, foot.transform.position);
		// Grounded, it sits at its start at 1.25 times size, fully opaque, with the Spin on the
		// same object switched off.
		Near(Vector3.one * 1.25f, foot.transform.localScale);
		Assert.Equal(1f, sr.material.color.a);
		Assert.False(spin.enabled);
		Frames(240);
		Assert.Equal(StarFoot.FootState.lifting, foot.footState);
		Assert.True(spin.enabled);
		Frames(30);
		Assert.Equal(StarFoot.FootState.airborne, foot.footState);
		// Airborne again it is back 25 above the start at normal size, closing the cycle airborne,
		// planting, grounded, lifting.
		Near(new Vector3(0, 25, 0), foot.transform.position);
		Near(Vector3.one, foot.transform.localScale);
	}

	[Fact]
	public void HoverRingLandsBelowThenSplatsAndHides()
	{
		GameObject prefab = Resources.Load<GameObject>("Players/HoverRing");
		HoverRing ring = Object.Instantiate(prefab).GetComponent<HoverRing>();
		SpriteRenderer sr = ring.GetComponent<SpriteRenderer>();
		Assert.False(sr.enabled);
		ring.StartDescent(new Vector3(0, 3, 0), 2, Vector3.up);
		// From (0, 3, 0), a distance of 2 and an up normal, the ring ends at (0, 1, 0) facing up
		// and becomes visible.
		Near(new Vector3(0, 1, 0), ring.transform.position);
		Near(Vector3.up, ring.transform.forward);
		Assert.True(sr.enabled);
		Frames(15);
		// At 15 frames the splat is midway toward its ends, scale 6 and alpha 0, which it reaches
		// by 35 frames before hiding.
		Near(Vector3.one * 3.5f, ring.transform.localScale, 0.1f);
		Assert.Equal(0.5f, sr.material.color.a, 1);
		Frames(20);
		Assert.False(sr.enabled);
		Near(Vector3.one * 6, ring.transform.localScale);
		Assert.Equal(0f, sr.material.color.a);
	}

	[Fact]
	public void PortalAppearEffectSwellsThenShrinksAwayAndIsDestroyed()
	{
		PortalAppearEffect p = Make<PortalAppearEffect>(Vector3.zero);
		Frames(31);
		Assert.Equal(2f, p.transform.localScale.x, 1);
		Frames(40);
		Assert.True(p);
		Frames(25);
		Assert.False(p);
	}

	[Fact]
	public void AnimateTextureStepsTheSharedIndexAtItsFps()
	{
		MeshRenderer r = Make<MeshRenderer>(Vector3.zero);
		Material shared = new Material();
		r.sharedMaterial = shared;
		r.gameObject.AddComponent<AnimateTexture>();
		Frames(1);
		Assert.Equal(1, shared.GetInt("_Index"));
		Frames(32);
		// 32 more frames, a little over half a second, advance the shared index five further
		// steps.
		Assert.Equal(6, shared.GetInt("_Index"));
	}

	[Fact]
	public void SetRenderQueueGivesOnlyThisRendererItsQueue()
	{
		Material shared = new Material();
		MeshRenderer mine = Make<MeshRenderer>(Vector3.zero), other = Make<MeshRenderer>(Vector3.zero);
		mine.sharedMaterial = other.sharedMaterial = shared;
		mine.gameObject.AddComponent<SetRenderQueue>();
		Frames(1);
		Assert.Equal(3000, mine.sharedMaterial.renderQueue);
		// Only mine ends at 3000; the material the other renderer holds keeps its 2000, so the
		// shared one is not changed in place.
		Assert.Equal(2000, other.sharedMaterial.renderQueue);
	}

	[Fact]
	public void SpriteEnablerShowsOrHidesEveryListedSprite()
	{
		SpriteRenderer a = Make<SpriteRenderer>(Vector3.zero), b = Make<SpriteRenderer>(Vector3.zero);
		SpriteEnabler e = Make<SpriteEnabler>(Vector3.zero);
		e.sprites = new List<SpriteRenderer> { a, b };
		e.startEnabled = false;
		Frames(1);
		Assert.False(a.enabled || b.enabled);
		e.SetEnabled(true);
		// SetEnabled acts at once, with no frame in between.
		Assert.True(a.enabled && b.enabled);
	}

	[Fact]
	public void WaiterCompletesAfterItsDuration()
	{
		Waiter w = Make<Waiter>(Vector3.zero);
		w.StartWait(1);
		Frames(30);
		Assert.Equal(0.5f, w.completion, 2);
		// completedOf(2) measures the same elapsed 0.5 s against 2 s, giving 0.25.
		Assert.Equal(0.25f, w.completedOf(2), 2);
		Assert.False(w.isComplete);
		Frames(31);
		Assert.True(w.isComplete);
		// After 61 frames, just past 1 s, completion is held at exactly 1 rather than going over.
		Assert.Equal(1f, w.completion);
	}
}
