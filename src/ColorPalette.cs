/*
 * Static helpers that blend colors or rewrite their channels, and write the results into a
 * material color property, by default the one named _Color.
 */
using UnityEngine;

public static class ColorPalette {
	public static Color BlendColors(Color from, Color to, float percent) {
		// Linear blend of all four channels: percent 0 gives from, 1 gives to, and 0.25 mixes 75%
		// of from with 25% of to; percent is not clamped.
		float t = 1-percent;
		return new Color(from.r*t + to.r*percent, from.g*t + to.g*percent, from.b*t + to.b*percent, from.a*t + to.a*percent);
	}

	public static Color SetAlpha(Color color, float alpha) {
		return new Color(color.r, color.g, color.b, alpha);
	}

	public static void SetMaterialAlpha(Material mat, float alpha, string propertyName = "_Color") {
		Color c = mat.GetColor(propertyName);
		mat.SetColor(propertyName, SetAlpha(c, alpha));
	}

	public static void SetMaterialColor(Material mat, float brightness, string propertyName = "_Color") {
		mat.SetColor(propertyName, new Color(brightness, brightness, brightness));
	}

	public static void SetMaterialColor(Material mat, Color color, string propertyName = "_Color") {
		mat.SetColor(propertyName, color);
	}
}
