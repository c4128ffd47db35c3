/*
 * Checks the stored map options and the named asset store behind them, then drops each character
 * prefab onto a floor. MapOptions.GetOptions supplies default options whose four mesh sets must
 * cover every TileType; AssetStorage keeps objects under unique names in insertion order, reached
 * by name or index. Options inherit brush settings from another instance, clamp brush and eraser
 * sizes, and keep the active set's name across Engine.Reset.
 */
using UnityEngine;
using Xunit;

public class AssetTests : GameTest
{
	[Fact]
	public void OptionsStorageGivesTheDefaultOptionsWithFullMeshSets()
	{
		MapOptions options = MapOptions.GetOptions();
		Assert.Equal("default", options.label);
		foreach (MeshSet set in new[] { options.groundSet, options.cliffSet, options.wallSet, options.wallTrimSet })
			foreach (TileType tt in System.Enum.GetValues(typeof(TileType)))
				Assert.NotNull(set.GetByTileType(tt));
	}

	[Fact]
	public void StorageAddsGetsRemovesAndRefusesATakenName()
	{
		AssetStorage storage = ScriptableObject.CreateInstance<AssetStorage>();
		MapOptions a = ScriptableObject.CreateInstance<MapOptions>(), b = ScriptableObject.CreateInstance<MapOptions>();
		storage.AddAsset("a", a);
		storage.AddAsset("b", b);
		Assert.Same(b, storage.GetAsset("b"));
		Assert.Same(a, storage.GetAsset(0));
		// Index 0 is the first added; index 2, one past the end, gives null.
		Assert.Null(storage.GetAsset(2));

		storage.SetName(b, "a");
		// Renaming onto a name already in use is refused, leaving b named b and the name list
		// unchanged.
		Assert.Equal("b", b.name);
		Assert.Equal(new[] { "a", "b" }, storage.names);

		Assert.Same(a, storage.RemoveAsset("a"));
		Assert.Equal(new[] { "b" }, storage.names);
		// Removing a returns it and shifts b down to index 0.
		Assert.Same(b, storage.GetAsset(0));
	}

	[Fact]
	public void OptionsInheritSettingsKeepBrushSizesInRangeAndRememberTheActiveSet()
	{
		MapOptions from = ScriptableObject.CreateInstance<MapOptions>(), to = ScriptableObject.CreateInstance<MapOptions>();
		from.brushSize = 7; from.lockToGround = false; from.tileSize = Vector3.one * 3;
		to.Inherit(from);
		Assert.Equal(7, to.brushSize);
		Assert.False(to.lockToGround);
		// tileSize is not taken over from the source: the copy ends at (1, 0.5, 1), not 3 on each
		// axis.
		Assert.Equal(new Vector3(1, 0.5f, 1), to.tileSize);

		to.IncrementBrushSize(-20);
		to.IncrementBrushSize(200, true);
		// A step of -20 from 7 stops at the lower bound 1; a step of 200 with true goes to the
		// eraser and stops at 99.
		Assert.Equal(1, to.brushSize);
		Assert.Equal(99, to.eraserSize);
		Assert.Equal(0, to.GetBrushReach(false));

		Assert.Equal("default", MapOptions.activeOptions);
		MapOptions.activeOptions = "other";
		Engine.Reset();
		// The chosen set's name survives Engine.Reset.
		Assert.Equal("other", MapOptions.activeOptions);
	}

	[Theory]
	[InlineData("KidPrefab")]
	[InlineData("DuckPrefab")]
	[InlineData("OldFellaPrefab")]
	[InlineData("SpheroidPrefab")]
	[InlineData("LanternaPrefab")]
	[InlineData("HousePrefab")]
	public void EachCharacterComesToRestOnTheGround(string prefab)
	{
		GameObject ground = new GameObject("Ground") { layer = LayerMask.NameToLayer("Surface") };
		ground.AddComponent<BoxCollider>().size = new Vector3(50, 1, 50);
		Player p = Object.Instantiate(Resources.Load<GameObject>("Players/" + prefab), new Vector3(0, 2, 0), Quaternion.identity).GetComponent<Player>();
		Frames(120);
		Assert.True(p.onGround);
		Assert.InRange(p.GetComponent<Rigidbody>().velocity.magnitude, 0, 0.1f);
		// After 120 frames, 2 s after starting 2 above the floor, each character stands on it
		// almost still, its pivot between 0.4 and 2 high.
		Assert.InRange(p.transform.position.y, 0.4f, 2f);
	}
}
