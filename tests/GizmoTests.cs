/*
 * Checks what gizmo drawing records. Components placed at known spots are drawn by
 * Engine.DrawGizmos. The tests find recorded lines by their end points and colour, and recorded
 * shapes by their text. The spawner preview appears only in edit mode, and the arrow and square
 * helpers are checked on their own.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GizmoTests : GameTest
{
	/// <summary>
	/// Matches a recorded line by both ends and colour; the ends are not tried in reverse.
	/// </summary>
	static bool Drew(Vector3 from, Vector3 to, Color color)
	{
		return Gizmos.lines.Any(l => l.from == from && l.to == to && l.color == color);
	}

	/// <summary>
	/// An X is the two diagonals of a one-unit square in the XZ plane, centred on the point at its
	/// height.
	/// </summary>
	static bool DrewX(Vector3 at, Color color)
	{
		return Drew(at + new Vector3(.5f, 0, .5f), at - new Vector3(.5f, 0, .5f), color)
			&& Drew(at + new Vector3(.5f, 0, -.5f), at - new Vector3(.5f, 0, -.5f), color);
	}

	[Fact]
	public void SceneViewDrawsEachComponentWhereItComputes()
	{
		Make<Door>(new Vector3(2, 1, 0)).playerDist = 1;
		Make<InteractSpawner>(new Vector3(0, 0, 3)).spawnOffset = Vector3.up;
		Make<BalancePoint>(new Vector3(1, 2, 1)).reach = 0.5f;
		Make<Follower>(new Vector3(4, 0, 0));
		PhysicsTrigger push = Make<PhysicsTrigger>(Vector3.zero);
		// Turned -90 degrees about z, the trigger's up points along +x, where its magenta line
		// should run.
		push.transform.rotation = Quaternion.Euler(0, 0, -90);
		Vacuum vacuum = Make<Vacuum>(new Vector3(0, 5, 0));
		// With a sphere of radius 2, the test expects a wire sphere of radius 1.6 at the vacuum.
		vacuum.gameObject.AddComponent<SphereCollider>().radius = 2;
		AxisControlledVolume volume = Make<AxisControlledVolume>(new Vector3(0, 0, 9));
		TeleportSpecial tele = Make<TeleportSpecial>(new Vector3(5, 0, 5));
		tele.specialOffset = new Vector3(0, 1, 0);
		DrawBounds box = Make<DrawBounds>(Vector3.zero);
		box.bounds = new Bounds { min = Vector3.zero, max = new Vector3(2, 1, 3) };

		Engine.DrawGizmos();
		Assert.True(DrewX(new Vector3(2, 0.2f, 0), Color.red));
		Assert.True(DrewX(new Vector3(0, 1, 3), Color.cyan));
		Assert.True(Drew(new Vector3(1, 2, 1), new Vector3(1, 1.5f, 1), Color.white));
		Assert.Contains("WireSphere " + new Vector3(4, 0, 0) + " " + 25f, Gizmos.shapes);
		Assert.True(Drew(Vector3.zero, new Vector3(40, 0, 0), Color.magenta));
		Assert.Contains("WireSphere " + new Vector3(0, 5, 0) + " " + 1.6f, Gizmos.shapes);
		Assert.True(Drew(new Vector3(-100, 4, 9), new Vector3(100, 4, 9), Color.white));
		Assert.True(Drew(new Vector3(-10, 4, 9), new Vector3(10, 4, 9), Color.blue));
		Assert.True(DrewX(new Vector3(5, -0.3f, 5), Color.red));
		Assert.True(Drew(new Vector3(5, 1, 5), new Vector3(5, 1, 7), Color.yellow));
		// The box is padded by one on every side: twelve edges from (-1,-1,-1) to (3,2,4).
		Assert.Equal(12, Gizmos.lines.Count(l => l.color == Color.yellow && l.from.x < 4));
		Assert.True(Drew(new Vector3(-1, -1, -1), new Vector3(3, -1, -1), Color.yellow));
		Assert.True(Drew(new Vector3(3, 2, -1), new Vector3(3, 2, 4), Color.yellow));
	}

	[Fact]
	public void SpawnerPreviewIsDrawnOnlyInEditMode()
	{
		PlayerSpawner spawner = Make<PlayerSpawner>(new Vector3(1, 0, 1));
		spawner.cameraPrefab = Resources.Load<GameObject>("Players/CameraPrefab").GetComponent<PlayerCamera>();
		spawner.cameraOffset = new Vector3(0, 3, -5);
		// Outside edit mode nothing at all is recorded.
		Engine.DrawGizmos();
		Assert.Empty(Gizmos.lines);
		Assert.Empty(Gizmos.shapes);

		Engine.DrawGizmos(editMode: true);
		// In edit mode it draws a dimmed vertical line through the spawner, a forward line one
		// unit along z and a frustum at the spawner plus the camera offset, (1,3,-4), and leaves
		// the gizmo matrix as identity.
		Assert.True(Drew(new Vector3(1, 2, 1), new Vector3(1, -1, 1), Color.yellow * 0.5f));
		Assert.True(Drew(new Vector3(1, 0, 1), new Vector3(1, 0, 2), Color.yellow));
		Assert.Equal(new[] { "Frustum " + new Vector3(1, 3, -4) + " " + 60f }, Gizmos.shapes);
		Assert.Equal(Vector3.one, Gizmos.matrix.MultiplyPoint(Vector3.one));
	}

	[Fact]
	public void ArrowBarbsPointBackAndSquaresCloseFlat()
	{
		GIZ.DrawArrow(Vector3.zero, new Vector3(0, 0, 2), 1);
		// For an arrow to (0,0,2) with size 1, each barb runs from the tip half a unit back and
		// half a unit to one side.
		Assert.True(Drew(new Vector3(0, 0, 2), new Vector3(0.5f, 0, 1.5f), Color.white));
		Assert.True(Drew(new Vector3(0, 0, 2), new Vector3(-0.5f, 0, 1.5f), Color.white));
		Gizmos.lines.Clear();

		// A square of size 2 around (1,1,1) gives four edges of length 2, all flat at y = 1.
		GIZ.DrawSquare(new Vector3(1, 1, 1), 2, Color.green);
		Assert.Equal(4, Gizmos.lines.Count);
		Assert.All(Gizmos.lines, l => Assert.Equal(2, (l.to - l.from).magnitude, 4));
		Assert.All(Gizmos.lines, l => Assert.Equal(1, l.from.y));
		Gizmos.lines.Clear();

		// Facing right with up kept, the square stands in the same XZ plane, turned a quarter.
		GIZ.DrawSquare(Vector3.zero, Vector3.right, Vector3.up, 2);
		Assert.Equal(4, Gizmos.lines.Count);
		Assert.All(Gizmos.lines, l => Assert.Equal(2, (l.to - l.from).magnitude, 4));
		Assert.Contains(Gizmos.lines, l => l.from == new Vector3(1, 0, -1));
	}
}
