/*
 * Checks the static helpers for paths, conditions, numbers, arrays, vectors, child objects,
 * colours and bounds by feeding each one known inputs, edge cases included, and comparing the
 * results.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HelperTests : GameTest
{
	[Fact]
	public void PathsAreCutToTheirAssetAndResourceForms()
	{
		// A path under the data folder, written with backslashes, comes back starting at Assets; a
		// path outside it is returned unchanged.
		string data = Application.dataPath.Replace('/', '\\');
		Assert.Equal("Assets\\T\\a.png", FilePaths.MakePathRelative(data + "\\T\\a.png"));
		Assert.Equal("C:/Else/a.png", FilePaths.MakePathRelative("C:/Else/a.png"));
		Assert.Equal("Spawner", FilePaths.GetFileNameFromPath(FilePaths.spawnerPrefab));
		Assert.Equal("Spawner", FilePaths.GetFileNameFromPath("Spawner"));
		// Full asset paths and resource paths convert into each other, and a name without that
		// prefix is left as it is.
		string full = ResourcePaths.GetFullAssetPath(ResourcePaths.optionsStorage);
		Assert.Equal("Assets/Resources/Storage/optionsStorage.asset", full);
		Assert.Equal(ResourcePaths.optionsStorage, ResourcePaths.GetResourcePath(full));
		Assert.Equal(".hidden", ResourcePaths.GetResourcePath(".hidden"));
	}

	[Fact]
	public void ConditionsNeedAnEntryAndAllOrAnyTrue()
	{
		// No entries gives false under both and and or.
		Assert.False(Conditions.CheckConditions(ConditionCheck.and));
		Assert.False(Conditions.CheckConditions(ConditionCheck.or));
		Assert.False(Conditions.CheckConditions(ConditionCheck.and, true, false));
		Assert.True(Conditions.CheckConditions(ConditionCheck.and, true, true));
		Assert.True(Conditions.CheckConditions(ConditionCheck.or, false, true));
		Assert.False(Conditions.CheckConditions(ConditionCheck.or, false, false));
	}

	[Fact]
	public void NumbersAndIndicesFallBackAsDocumented()
	{
		// Padding reaches three characters, and a longer number is left whole.
		Assert.Equal("007", GEN.ZeroPrefixedNumber(3, "7"));
		Assert.Equal("1234", GEN.ZeroPrefixedNumber(3, "1234"));
		List<string> list = new List<string> { "a", "b" };
		Assert.Equal(1, GEN.GetIndex(list, "b"));
		// A missing item returns the fallback given.
		Assert.Equal(-1, GEN.GetIndex(list, "c", -1));
		// Zero counts as positive; with a fallback of 0, -3 still gives -1.
		Assert.Equal(1f, MyMath.negOrPos(0));
		Assert.Equal(-1f, MyMath.negOrPos(-3, 0));
		// 1.5 across the range 2 to 6 gives 2 + 1.5 × 4 = 8, with no clamp; inRange includes its
		// upper end.
		Assert.Equal(8f, MyMath.RangeValue(1.5f, 2, 6));
		Assert.True(MyMath.inRange(6, 2, 6));
		// Zero is nudged to a small positive stretch, so the spring pushes the negative way.
		Assert.Equal(-2 * (0.005f + 1) - 3 * 0.5f, MyMath.CalculateSpringForce(2, 3, 1, 0, 0.5f), 5);
		// A stretch of -2 gives 2 × 3 − 1.5 = 4.5.
		Assert.Equal(2 * (2 + 1) - 3 * 0.5f, MyMath.CalculateSpringForce(2, 3, 1, -2, 0.5f), 5);
	}

	[Fact]
	public void ArraysShiftInPlaceAndResizeWithDefaults()
	{
		// Forward by one keeps the first element and drops the last; backward by two copies the
		// tail over the head; a shift past the length leaves the array as it was.
		Assert.Equal(new[] { 1, 1, 2, 3 }, ListFunc.ShiftArrayForward(new[] { 1, 2, 3, 4 }, 1));
		Assert.Equal(new[] { 3, 4, 3, 4 }, ListFunc.ShiftArrayBackward(new[] { 1, 2, 3, 4 }, 2));
		Assert.Equal(new[] { 1, 2 }, ListFunc.ShiftArrayBackward(new[] { 1, 2 }, 3));
		int[] a = { 1, 2 };
		// Growing fills new slots with the given value; shrinking cuts from the end.
		ListFunc.ResizeArray(ref a, 4, 9);
		Assert.Equal(new[] { 1, 2, 9, 9 }, a);
		ListFunc.ResizeArray(ref a, 1, 9);
		Assert.Equal(new[] { 1 }, a);
		// An empty list counts as all null.
		Assert.True(ListFunc.NullFull(new List<string>()));
		Assert.True(ListFunc.NullFull(new List<string> { null, null }));
		Assert.False(ListFunc.NullFull(new List<string> { null, "x" }));
	}

	[Fact]
	public void VectorsSnapAndRandomTurnsStayOnTheIncrement()
	{
		// Snapping to 90-degree steps about up turns the vector onto +x while keeping its length.
		Vector3 snapped = MyMath.SnapVectorOnAxis(new Vector3(1, 0, 0.2f), Vector3.up, 90);
		Assert.True(snapped == new Vector3(new Vector3(1, 0, 0.2f).magnitude, 0, 0), snapped.ToString());
		Assert.True(MyMath.clampVectors(new Vector3(-1, 5, 2), Vector3.zero, Vector3.one * 3) == new Vector3(0, 3, 2));
		for (int i = 0; i < 20; i++)
		{
			// Twenty random turns, each a whole multiple of 90 from 0 to 270.
			float y = MyMath.RandomRotationAroundAxis(Vector3.up, 90).eulerAngles.y;
			Assert.Equal(0, Mathf.Round(y) % 90);
			Assert.InRange(Mathf.Round(y), 0, 270);
		}
	}

	[Fact]
	public void ChildHelpersSearchAndSetAsDocumented()
	{
		Transform root = new GameObject("root").transform, child = new GameObject("child").transform, grand = new GameObject("grand").transform;
		child.parent = root; grand.parent = child;
		MeshRenderer own = root.gameObject.AddComponent<MeshRenderer>(), low = grand.gameObject.AddComponent<MeshRenderer>();
		Assert.Same(grand, GEN.GetNestedChild(root, "grand"));
		Assert.Null(GEN.GetNestedChild(root, "none"));
		// From child, which has no renderer of its own, the root's renderer is found; from grand,
		// its own is.
		Assert.Same(own, GEN.GetComponentInParentOrChild<MeshRenderer>(child));
		Assert.Same(low, GEN.GetComponentInParentOrChild<MeshRenderer>(grand));
		// Without the last flag the call leaves both renderers on; with it, the grandchild's turns
		// off.
		GEN.SetEnableRendererInChildren(false, root);
		Assert.True(own.enabled && low.enabled);
		GEN.SetEnableRendererInChildren(false, root, true);
		Assert.False(low.enabled);
		// Without the flag the layer reaches root and child but not grand; with it, grand changes
		// too.
		GEN.SetLayerInChildrenAndSelf(root, 3);
		Assert.Equal(new[] { 3, 3, 0 }, new[] { root.gameObject.layer, child.gameObject.layer, grand.gameObject.layer });
		GEN.SetLayerInChildrenAndSelf(root, 4, true);
		Assert.Equal(4, grand.gameObject.layer);
	}

	[Fact]
	public void ColoursBlendUnclampedAndKeepTheirChannels()
	{
		Assert.True(ColorPalette.BlendColors(Color.black, Color.white, 0.25f) == new Color(0.25f, 0.25f, 0.25f, 1));
		// With t = 2 the alpha goes 1 + 2 × (0 − 1) = −1, so results are not clamped.
		Assert.True(ColorPalette.BlendColors(Color.black, new Color(1, 0, 0, 0), 2) == new Color(2, 0, 0, -1));
		Material mat = new Material();
		mat.SetColor("_Color", Color.red);
		// Setting alpha keeps the red channels; setting a single colour value makes an opaque
		// grey.
		ColorPalette.SetMaterialAlpha(mat, 0.5f);
		Assert.True(mat.GetColor("_Color") == new Color(1, 0, 0, 0.5f));
		ColorPalette.SetMaterialColor(mat, 0.3f);
		Assert.True(mat.GetColor("_Color") == new Color(0.3f, 0.3f, 0.3f, 1));
	}

	[Fact]
	public void BoundsGrowFromUnsetAndPadUnsetAxesToThePad()
	{
		Bounds b = new Bounds();
		// A new Bounds reports an infinite width until it is set.
		Assert.Equal(float.PositiveInfinity, b.width);
		// SetIfLess keeps the smaller 1 and SetIfMore the larger 3, giving a width of 2.
		b.SetIfLess(ref b.min.x, 1); b.SetIfLess(ref b.min.x, 3);
		b.SetIfMore(ref b.max.x, 3); b.SetIfMore(ref b.max.x, 2);
		Assert.Equal(2, b.width);
		// Padding by 2 widens x to -1..5, and the unset y and z become -2..2.
		b.PadValues(2);
		Assert.True(b.min == new Vector3(-1, -2, -2) && b.max == new Vector3(5, 2, 2));
	}
}
