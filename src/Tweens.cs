using System;

/// <summary>
/// The game's own easing curves, for t from 0 to 1.
/// </summary>
public static class Tweens
{
	private const float Back = 1.70158f;

	/// <summary>Back-in: 0 → 1, first dipping a little below 0, as if wound back.</summary>
	public static float RewindEase2(float t)
	{
		t = Clamp01(t);
		return t * t * ((Back + 1) * t - Back);
	}

	/// <summary>Back-out: 0 → 1, overshooting a little past 1 before settling.</summary>
	public static float TweenRewindEase(float t)
	{
		var fromEnd = Clamp01(t) - 1;
		return 1 + fromEnd * fromEnd * ((Back + 1) * fromEnd + Back);
	}

	/// <summary>1 → 0, flickering on the way.</summary>
	public static float TweenFlicker(float t) => (1 - Clamp01(t)) * (0.7f + 0.3f * MathF.Cos(60f * Clamp01(t)));

	/// <summary>Swings around 0.5 and dies down: starts and ends at 0.5.</summary>
	public static float Shake(float t) => 0.5f + 0.5f * (1 - Clamp01(t)) * MathF.Sin(6 * MathF.PI * Clamp01(t));

	private static float Clamp01(float t) => Math.Clamp(t, 0f, 1f);
}
