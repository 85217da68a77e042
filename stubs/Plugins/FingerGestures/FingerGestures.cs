// Stand-in for the FingerGestures plug-in's FingerGestures class: swipe directions and distance unit conversion.
using UnityEngine;

public enum DistanceUnit
{
	Pixels,
	Centimeters,
}

public static class FingerGestures
{
	public enum SwipeDirection
	{
		None,
		Right,
		Left,
		Up,
		Down,
	}

	/// <summary>The screen density assumed for conversions.</summary>
	const float ScreenDpi = 160f;
	const float CentimetersPerInch = 2.54f;

	/// <summary>Converts a distance between pixels and centimeters.</summary>
	public static float Convert(float distance, DistanceUnit fromUnit, DistanceUnit toUnit)
	{
		if (fromUnit == toUnit) return distance;
		float cmPerPixel = CentimetersPerInch / ScreenDpi;
		return fromUnit == DistanceUnit.Pixels ? distance * cmPerPixel : distance / cmPerPixel;
	}
}

public static class FingerGesturesExtensions
{
	/// <summary>A pixel vector in centimeters.</summary>
	public static Vector2 Centimeters(this Vector2 pixels)
	{
		return new Vector2(
			FingerGestures.Convert(pixels.x, DistanceUnit.Pixels, DistanceUnit.Centimeters),
			FingerGestures.Convert(pixels.y, DistanceUnit.Pixels, DistanceUnit.Centimeters));
	}
}
