using UnityEngine;
using Xunit;

public class EffectTests : GameTest
{
	[Fact]
	public void ApproachTimedEffectReachesItsTargetAndIsRemoved()
	{
		MBehaviour mb = Make<MBehaviour>(Vector3.zero);
		Effect e = EffectManager.AddEffect(mb.transform, "MBehaviour", "scale");
		e.targetIsRelative = false;
		e.motion.DefineAsApproachMotion_Timed(2, 0.5f);
		e.complete.DefineAsTimeLimit(0.5f);
		Frames(45);
		Assert.Equal(2f, mb.transform.localScale.x, 2);
		Assert.False(e);
	}
}
