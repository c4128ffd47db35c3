/*
 * Tests the effect system. An Effect reads and writes a component member named by a dotted path,
 * its Motion changes the value each frame, and its Completion decides when it ends; the effect is
 * then removed unless told otherwise. The tests cover every motion type and completion rule,
 * relative writes adding up, delays on other effects, recording and resetting, imitators and
 * copies, pausing, and what completion does to the object. Most use MBehaviour, whose x, y, z and
 * scale members show up in its transform's position and scale, as the asserts compare them.
 */
using UnityEngine;
using Xunit;

public class EffectTests : GameTest
{
	[Fact]
	public void ApproachTimedEffectReachesItsTargetAndIsRemoved()
	{
		MBehaviour mb = Make<MBehaviour>(Vector3.zero);
		// A timed approach to 2 over 0.5 s with a 0.5 s limit; 45 frames leave time to finish, and
		// the removed effect tests false.
		Effect e = EffectManager.AddEffect(mb.transform, "MBehaviour", "scale");
		e.targetIsRelative = false;
		e.motion.DefineAsApproachMotion_Timed(2, 0.5f);
		e.complete.DefineAsTimeLimit(0.5f);
		Frames(45);
		Assert.Equal(2f, mb.transform.localScale.x, 2);
		Assert.False(e);
	}

	/// <summary>
	/// Vector3 == compares with Unity's small tolerance, so values reached by motion compare equal
	/// to their targets.
	/// </summary>
	static void Same(Vector3 expected, Vector3 actual) { Assert.True(expected == actual, expected + " != " + actual); }

	static Effect OnX(MBehaviour mb, params Effect[] delayedBy)
	{
		// targetIsRelative is turned off, so the targets given to the motions below are reached as
		// they stand.
		Effect e = EffectManager.AddEffect(mb.transform, "MBehaviour", "x", delayedBy);
		e.targetIsRelative = false;
		return e;
	}

	/// <summary>Scale x approaches 2 at speed 2 and completes there.</summary>
	static Effect ScaleXToTwo(MBehaviour mb)
	{
		Effect e = EffectManager.AddEffect(mb.transform, "MBehaviour", "scaleX");
		e.targetIsRelative = false;
		e.motion.DefineAsApproachMotion(2, 2);
		e.complete.DefineAsValueTarget(TargetCondition.equal);
		return e;
	}

	[Fact]
	public void FadesANestedMemberByDottedPath()
	{
		GameObject go = new GameObject("Radio");
		AudioSource src = go.AddComponent<AudioSource>();
		go.AddComponent<AudioPlayer>();
		Effect fade = EffectManager.AddEffect(go.transform, "AudioPlayer", "audioSrc.volume");
		// Speed 2, with the volume starting at 1; after 16 frames, that is 15 frames of motion or
		// 0.25 s, it is at 0.5, and 20 frames later it is 0 and the effect is gone.
		fade.motion.DefineAsApproachMotion(2, -1);
		fade.complete.DefineAsValueTarget(TargetCondition.equal);
		Frames(16);
		Assert.Equal(0.5f, src.volume, 3);
		Frames(20);
		Assert.Equal(0f, src.volume);
		Assert.False(fade);
		// A member of a struct such as the position's y is written back into its holder.
		Effect lift = EffectManager.AddEffect(go.transform, "AudioPlayer", "transform.position.y");
		lift.motion.DefineAsApproachMotion(2, 1);
		// No completion is defined here, yet the effect still ends once y reaches 1.
		Frames(36);
		Assert.Equal(1f, go.transform.position.y);
		Assert.False(lift);
	}

	[Fact]
	public void AnEffectPlacedInTheEditorSetsItselfUpAndRunsWithoutAManagerInTheScene()
	{
		MBehaviour mb = Make<MBehaviour>(Vector3.zero);
		// The object is inactive while the fields are set, so the Effect's own startup runs on
		// activation with them already filled in; no motion is defined, yet x reaches 0.5, as it
		// does in OnX effects.
		mb.gameObject.SetActive(false);
		Effect e = mb.gameObject.AddComponent<Effect>();
		e.addedViaEditor = true;
		e.targetTransform = mb.transform;
		e.componentName = "MBehaviour";
		e.valueName = "x";
		mb.gameObject.SetActive(true);
		Frames(31);
		Assert.Equal(0.5f, mb.x, 3);
	}

	[Fact]
	public void ACloneSitsBesideItsEffectAndLeavesItsDataAlone()
	{
		MBehaviour mb = Make<MBehaviour>(Vector3.zero);
		Effect e = OnX(mb);
		Frames(31);
		mb.x = 3;
		// Cloning after x was changed to 3 must leave the original's stored value at 0.5.
		Effect clone = e.Clone();
		Assert.Same(mb.gameObject, clone.gameObject);
		Assert.Equal(0.5f, e.data.value.value, 3);
	}

	// Half a second of motion from x = 1.
	[Theory]
	[InlineData(MotionTypes.None, 1f)]
	[InlineData(MotionTypes.Continual, 2.5f)]
	[InlineData(MotionTypes.Lerp, 4.8304f)]
	[InlineData(MotionTypes.Approach, 2f)]
	[InlineData(MotionTypes.Approach_Timed, 3f)]
	[InlineData(MotionTypes.Sin, 3f)]
	[InlineData(MotionTypes.Sin_Timed, 1.7071f)]
	public void EachMotionTypeMovesTheValueByItsRule(MotionTypes type, float expected)
	{
		// Starting at x = 1, with the first frame adding no motion so that 31 frames make half a
		// second: Continual at 3 gives 1 + 3 × 0.5 = 2.5; Approach at speed 2 toward 5 gives 1 + 2
		// × 0.5 = 2; Approach_Timed toward 5 over 1 s is half way, 1 + 4 × 0.5 = 3.
		MBehaviour mb = Make<MBehaviour>(Vector3.right);
		Effect e = OnX(mb);
		e.complete.DefineAsPerpetual();
		Motion m = e.motion;
		switch (type)
		{
			case MotionTypes.None: m.DefineAsNoMotion(); break;
			case MotionTypes.Continual: m.DefineAsContinualMotion(3); break;
			case MotionTypes.Lerp: m.DefineAsLerpMotion(6, 5); break;
			case MotionTypes.Approach: m.DefineAsApproachMotion(2, 5); break;
			case MotionTypes.Approach_Timed: m.DefineAsApproachMotion_Timed(5, 1); break;
			case MotionTypes.Sin: m.DefineAsSinMotion(1, 2); break;
			case MotionTypes.Sin_Timed: m.DefineAsSinMotion_Timed(1, 2, 1); break;
		}
		Frames(31);
		Assert.Equal(expected, mb.x, 3);
	}

	// A continual rise of 0.05 a frame from x = 0; the value at which the effect ends, NaN if never.
	[Theory]
	[InlineData("perpetual", float.NaN)]
	[InlineData("timeLimit", 3f)]
	[InlineData("equal", 1.52f)]
	[InlineData("greaterThanOrEqual", 1.55f)]
	[InlineData("lessThanOrEqual", -1.55f)]
	[InlineData("withinThreshold", 1.55f)]
	[InlineData("outOfThreshold", 1.55f)]
	public void EachCompletionRuleEndsTheEffectAtItsValue(string rule, float expected)
	{
		MBehaviour mb = Make<MBehaviour>(Vector3.zero);
		Effect e = OnX(mb);
		e.motion.DefineAsContinualMotion(3);
		Completion c = e.complete;
		switch (rule)
		{
			case "perpetual": c.DefineAsPerpetual(); break;
			case "timeLimit": c.DefineAsTimeLimit(0.99f); break;
			// An approach at speed 3 toward 1.52 stops exactly on 1.52, so the equal rule ends
			// there.
			case "equal": e.motion.DefineAsApproachMotion(3, 1.52f); c.DefineAsValueTarget(TargetCondition.equal); break;
			case "greaterThanOrEqual": c.DefineAsValueTarget(1.52f, TargetCondition.greaterThanOrEqual); break;
			case "lessThanOrEqual": e.motion.DefineAsContinualMotion(-3); c.DefineAsValueTarget(-1.52f, TargetCondition.lessThanOrEqual); break;
			case "withinThreshold": c.DefineAsValueThreshold(0.48f, 2, ThresholdCondition.withinThreshold); break;
			case "outOfThreshold": c.DefineAsValueThreshold(1.52f, 0, ThresholdCondition.outOfThreshold); break;
		}
		// Runs at most 300 frames and stops as soon as the effect is destroyed; an effect that
		// survives reports NaN, which matches the perpetual case. At 0.05 a frame, the first value
		// at or beyond 1.52 is 1.55, and the falling case stops at −1.55.
		for (int i = 0; i < 300 && e; i++) Engine.Frame();
		Assert.Equal(expected, e ? float.NaN : mb.x, 3);
	}

	[Fact]
	public void RelativeWritesOfSeveralEffectsAddUp()
	{
		MBehaviour mb = Make<MBehaviour>(Vector3.zero);
		Effect up = EffectManager.AddEffect(mb.transform, "MBehaviour", "y");
		Effect more = EffectManager.AddEffect(mb.transform, "MBehaviour", "y");
		foreach (Effect r in new[] { up, more })
		{
			// With relative writes each effect adds its own change, so rates 1 and 2 over one
			// second of motion sum to y = 3.
			r.setValueAbsolutely = false;
			r.complete.DefineAsPerpetual();
		}
		up.motion.DefineAsContinualMotion(1);
		more.motion.DefineAsContinualMotion(2);
		Frames(61);
		Assert.Equal(3f, mb.y, 3);
	}

	[Fact]
	public void DelayedEffectsStartOnlyWhenEveryBlockerCompletes()
	{
		MBehaviour mb = Make<MBehaviour>(Vector3.zero);
		Effect a = OnX(mb), b = OnX(mb);
		a.removeOnComplete = false;
		// a is kept after completing so that it can still be passed as a blocker. rise and its
		// copy wait for both a (0.25 s) and b (0.5 s), so they are delayed at 20 frames and active
		// at 40.
		a.motion.DefineAsNoMotion(); a.complete.DefineAsTimeLimit(0.25f);
		b.motion.DefineAsNoMotion(); b.complete.DefineAsTimeLimit(0.5f);
		Effect rise = EffectManager.AddEffect(mb.transform, "MBehaviour", "y", a, b);
		rise.motion.DefineAsContinualMotion(1);
		rise.complete.DefineAsPerpetual();
		Effect copy = EffectManager.AddCopy(rise, "z");
		Frames(20);
		Assert.Equal(EffectState.delayed, rise.state);
		Assert.Equal(EffectState.delayed, copy.state);
		Frames(20);
		Assert.Equal(EffectState.active, rise.state);
		Assert.True(mb.y > 0 && mb.z > 0);
		// A completed effect takes no dependents, so this one starts at once.
		Effect late = OnX(mb, a);
		Assert.Equal(EffectState.adding, late.state);
	}

	[Fact]
	public void RecordedEffectsReplayThroughResetEffects()
	{
		MBehaviour mb = Make<MBehaviour>(Vector3.zero);
		EffectManager.BeginRecording();
		// Only the effects added between BeginRecording and EndRecording are kept; the effect
		// added afterwards on another object is not.
		Effect first = OnX(mb), then = EffectManager.AddEffect(mb.transform, "MBehaviour", "y", first);
		EffectManager.EndRecording();
		OnX(Make<MBehaviour>(Vector3.zero));
		Effect[] recorded = EffectManager.recordedEffects.ToArray();
		Assert.Equal(new[] { first, then }, recorded);
		foreach (Effect e in recorded)
		{
			e.removeOnComplete = e.targetIsRelative = false;
			e.motion.DefineAsApproachMotion(6, 1);
			e.complete.DefineAsValueTarget(TargetCondition.equal);
		}
		Frames(30);
		Same(new Vector3(1, 1, 0), mb.transform.position);
		// ResetEffects puts the recorded effects back to their start: then is delayed on first
		// again, and both bring the moved object back to 1, 1.
		mb.transform.position = new Vector3(-1, -1, 0);
		EffectManager.ResetEffects(recorded);
		Assert.Equal(EffectState.delayed, then.state);
		Frames(45);
		Same(new Vector3(1, 1, 0), mb.transform.position);
		Assert.True(first.isComplete && then.isComplete);
	}

	[Fact]
	public void AnImitatorFollowsItsSource()
	{
		MBehaviour mb = Make<MBehaviour>(Vector3.zero);
		Effect src = ScaleXToTwo(mb);
		// The imitator writes the source's value to scaleZ, so z matches x at 1.5 midway and at 2
		// at the end, and it ends with the source.
		Effect imitator = EffectManager.AddImitator(src, "scaleZ");
		Frames(16);
		Same(new Vector3(1.5f, 1, 1.5f), mb.transform.localScale);
		Frames(20);
		Same(new Vector3(2, 1, 2), mb.transform.localScale);
		Assert.False(src);
		Assert.False(imitator);
		// Added to a running source, an imitator leaves the source's value alone.
		src = EffectManager.AddEffect(mb.transform, "MBehaviour", "x");
		src.motion.DefineAsApproachMotion(2, 1);
		Frames(16);
		// Added when x is already 0.5, the imitator still brings y to 1, while the source finishes
		// at x = 1 undisturbed.
		EffectManager.AddImitator(src, "y");
		Frames(20);
		Same(new Vector3(1, 1, 0), mb.transform.position);
		Assert.False(src);
	}

	[Fact]
	public void ACopyRunsOnItsOwnData()
	{
		MBehaviour mb = Make<MBehaviour>(Vector3.zero);
		Effect src = ScaleXToTwo(mb);
		Effect copy = EffectManager.AddCopy(src, "scaleY");
		// With one argument the copy's target becomes 3 and it keeps speed 2. Going from 1 to 3
		// then takes a second, so the copy outlasts the source, which needs half a second for 1 to
		// 2.
		copy.motion.DefineAsApproachMotion(3);
		Frames(32);
		Assert.False(src);
		Assert.True(copy);
		Frames(30);
		Same(new Vector3(2, 3, 1), mb.transform.localScale);
		Assert.False(copy);
	}

	[Fact]
	public void PausedAndRemovedEffectsHoldTheirValue()
	{
		MBehaviour mb = Make<MBehaviour>(Vector3.zero);
		Effect paused = OnX(mb), removed = EffectManager.AddEffect(mb.transform, "MBehaviour", "y");
		foreach (Effect e in new[] { paused, removed })
		{
			e.motion.DefineAsContinualMotion(6);
			e.complete.DefineAsPerpetual();
		}
		Frames(11);
		// After 10 frames of motion at 6 a second both values are 1. The paused value holds and
		// the removed one keeps its last value, and a second removal returns false; after
		// resuming, 10 more frames take x to 2.
		EffectManager.PauseEffects(paused);
		Assert.True(EffectManager.RemoveEffect(removed));
		Assert.False(EffectManager.RemoveEffect(removed));
		Frames(10);
		Same(new Vector3(1, 1, 0), mb.transform.position);
		paused.Resume();
		Frames(10);
		Same(new Vector3(2, 1, 0), mb.transform.position);
	}

	[Fact]
	public void PausedTimeDoesNotCountAsRunTime()
	{
		MBehaviour mb = Make<MBehaviour>(Vector3.zero);
		Effect e = OnX(mb);
		// 31 frames before the pause and one after count as run time, while the 60 paused frames
		// add nothing; x is 31/60 of the way to 1, and the one-second limit has not run out.
		e.motion.DefineAsApproachMotion_Timed(1, 1);
		e.complete.DefineAsTimeLimit(1);
		Frames(31);
		e.Pause();
		Frames(60);
		e.Resume();
		Frames(1);
		Assert.Equal(31 / 60f, mb.x, 3);
		Assert.True(e);
	}

	[Fact]
	public void OnCompleteAnEffectIsKeptOrTakesItsObjectAlong()
	{
		MBehaviour kept = Make<MBehaviour>(Vector3.zero), gone = Make<MBehaviour>(Vector3.zero);
		Effect k = OnX(kept), d = OnX(gone);
		// k completes after 0.1 s but stays because removeOnComplete is off, while d's completion
		// destroys its whole GameObject.
		k.removeOnComplete = false;
		d.destroyGameObj = true;
		foreach (Effect e in new[] { k, d }) e.complete.DefineAsTimeLimit(0.1f);
		Frames(10);
		Assert.True(k.isComplete);
		Assert.True(k);
		Assert.False(gone.gameObject);
	}
}
