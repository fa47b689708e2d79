using System;
using System.Collections;
using UnityEngine;

namespace AnimationHelper
{
	/// <summary>
	/// Timed animations run as coroutines of a MonoBehaviour, on game time.
	/// </summary>
	public static class Animations
	{
		/// <summary>
		/// Calls onProgress each frame with the elapsed fraction, from 0 at the start; the last call
		/// is exactly 1.
		/// </summary>
		public static Coroutine AnimateOverTime01(this MonoBehaviour behaviour, float durationSeconds, Action<float> onProgress)
		{
			return behaviour.StartCoroutine(OverTime(durationSeconds, onProgress));
		}

		/// <summary>
		/// Calls back once, after that many milliseconds of game time.
		/// </summary>
		public static Coroutine setTimeout(this MonoBehaviour behaviour, Action callback, float milliseconds)
		{
			return behaviour.StartCoroutine(AfterTime(milliseconds / 1000f, callback));
		}

		private static IEnumerator OverTime(float durationSeconds, Action<float> onProgress)
		{
			var start = Time.time;
			while (Time.time - start < durationSeconds)
			{
				onProgress((Time.time - start) / durationSeconds);
				yield return null;
			}
			onProgress(1);
		}

		private static IEnumerator AfterTime(float seconds, Action callback)
		{
			var start = Time.time;
			while (Time.time - start < seconds) yield return null;
			callback();
		}
	}
}
