// Stands in for the TweenCore tweening library: the standard easing curves the game calls and float.Yoyo.
using System;

namespace TweenCore
{
	public static class Easing
	{
		public static float Linear(float t) => Clamp01(t);
		public static float QuadIn(float t) => Clamp01(t) * Clamp01(t);
		public static float QuadOut(float t) => 1 - QuadIn(1 - t);
		public static float QuadInOut(float t) => t < 0.5f ? 2 * QuadIn(t) : 1 - 2 * QuadIn(1 - t);
		public static float CubicIn(float t) => MathF.Pow(Clamp01(t), 3);
		public static float CubicOut(float t) => 1 - CubicIn(1 - t);
		public static float QuintIn(float t) => MathF.Pow(Clamp01(t), 5);
		public static float QuintOut(float t) => 1 - QuintIn(1 - t);
		public static float ExpoIn(float t) => t <= 0 ? 0 : MathF.Pow(2, 10 * (Clamp01(t) - 1));

		private static float Clamp01(float t) => Math.Clamp(t, 0f, 1f);
	}

	public static class FloatExtensions
	{
		/// <summary>
		/// Goes there and back: 0 → 1 → 0 as t runs 0 → 0.5 → 1, through the easing.
		/// </summary>
		public static float Yoyo(this float t, Func<float, float> easing) => easing(t < 0.5f ? 2 * t : 2 - 2 * t);
	}
}
