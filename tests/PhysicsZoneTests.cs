/*
 * Checks trigger zones that act on rigidbodies: a directional push, a vacuum whose pull fades at
 * its rim, a trigger that destroys what falls in except the player, and a global sleep and wake.
 * Body makes a small box body without gravity so only the zone moves it. Zone turns a collider
 * into a trigger before adding the zone component.
 */
using UnityEngine;
using Xunit;

public class PhysicsZoneTests : GameTest
{
	static Rigidbody Body(Vector3 position, string name = "Crate")
	{
		Rigidbody rb = Make<BoxCollider>(position, name).gameObject.AddComponent<Rigidbody>();
		rb.GetComponent<BoxCollider>().size = Vector3.one * 0.2f;
		rb.useGravity = false;
		return rb;
	}

	static T Zone<T>(Collider shape) where T : Component
	{
		shape.isTrigger = true;
		return shape.gameObject.AddComponent<T>();
	}

	[Fact]
	public void ABodyInAPhysicsTriggerGainsVelocityAlongItsDirection()
	{
		BoxCollider box = Make<BoxCollider>(Vector3.zero, "Wind");
		box.size = Vector3.one * 4;
		box.transform.rotation = Quaternion.Euler(0, 0, 90);
		PhysicsTrigger wind = Zone<PhysicsTrigger>(box);
		wind.force = 6;
		// The kinematic body in the same zone shows that kinematic bodies are not pushed.
		Rigidbody rb = Body(Vector3.zero), still = Body(Vector3.up);
		still.isKinematic = true;
		Frames(12);
		// Ten steps of a 6 N push on 1 kg, along the trigger's own up, which the turn makes -x.
		Assert.True(rb.velocity == new Vector3(-1, 0, 0), rb.velocity.ToString());
		Assert.True(still.velocity == Vector3.zero);
	}

	[Fact]
	public void AVacuumPullsFullyWithinItsRangeAndFadesToNothingAtItsRadius()
	{
		SphereCollider sphere = Make<SphereCollider>(Vector3.zero, "Vacuum");
		sphere.radius = 2;
		Zone<Vacuum>(sphere).force = 6;
		Rigidbody near = Body(Vector3.right), mid = Body(new Vector3(0, 1.8f, 0)), rim = Body(new Vector3(0, 0, -2));
		Frames(3);
		// One step of the pull has reached the bodies: full at 1, half at 1.8 (range .8 of 2), none at 2.
		Assert.True(near.velocity == new Vector3(-0.1f, 0, 0), near.velocity.ToString());
		Assert.True(mid.velocity == new Vector3(0, -0.05f, 0), mid.velocity.ToString());
		Assert.True(rim.velocity == Vector3.zero, rim.velocity.ToString());
	}

	[Fact]
	public void ADestroyTriggerRemovesWhatEntersButThePlayer()
	{
		BoxCollider pit = Make<BoxCollider>(Vector3.zero, "Pit");
		pit.size = Vector3.one * 4;
		Zone<DestroyTrigger>(pit);
		GameObject kid = Object.Instantiate(Resources.Load<GameObject>("Players/KidPrefab"), Vector3.up * 3, Quaternion.identity);
		Rigidbody crate = Body(Vector3.up * 3);
		crate.useGravity = true;
		// The crate falls under gravity from 3 into the pit. The player falls in as well, which
		// the height check shows, but it is not destroyed.
		Frames(60);
		Assert.False(crate);
		Assert.True(kid);
		Assert.True(kid.transform.position.y < 1.5f);
	}

	[Fact]
	public void SleepAndWakeAllKeepEachVelocityAndLeaveIgnoredBodies()
	{
		Rigidbody a = Body(Vector3.zero), b = Body(Vector3.right * 10), free = Body(Vector3.left * 10);
		a.velocity = Vector3.up; b.velocity = Vector3.forward * 2; free.velocity = Vector3.down;
		free.tag = "IgnoreGlobalCommands";
		// SleepAll makes each body kinematic and keeps its velocity. The tagged body is skipped
		// and keeps moving down at 1 unit per second, reaching −0.5 after 30 frames.
		Rigidbodies.SleepAll();
		Frames(30);
		Assert.True(a.isKinematic && b.isKinematic && !free.isKinematic);
		Assert.True(a.position == Vector3.zero && free.position == new Vector3(-10, -0.5f, 0));
		// Waking gives back the velocities kept at SleepAll, not the ones the bodies hold now.
		a.velocity = b.velocity = free.velocity = Vector3.zero;
		Rigidbodies.WakeUpAll();
		Assert.True(!a.isKinematic && a.velocity == Vector3.up && b.velocity == Vector3.forward * 2);
		Assert.True(free.velocity == Vector3.zero);
	}
}
