/*
 * Per-frame coroutine helpers; each loop yields null once per frame.
 */
using System.Collections;
using UnityEngine;

public static class CoroutineUtils
{
	public static IEnumerator SmoothDamp(float from, float to, float duration, System.Action<float> action)
	{
		var current = from;
		var velocity = 0f;

		// The shrinking duration is also SmoothDamp's smoothTime; a zero or negative duration
		// skips the loop and only delivers to.
		while (duration > 0)
		{
			current = Mathf.SmoothDamp(current, to, ref velocity, duration);
			duration -= Time.deltaTime;
			action(current);
			yield return null;
		}

		if (current != to)
		{
			action(to);
		}
	}

	public static IEnumerator SmoothDampDelta(float from, float to, float duration, System.Action<float> action)
	{
		var current = from;
		var velocity = 0f;

		while (duration > 0)
		{
			var prev = current;
			current = Mathf.SmoothDamp(current, to, ref velocity, duration);
			// The deltas, including the final correction, sum to to minus from.
			action(current - prev);
			duration -= Time.deltaTime;
			yield return null;
		}

		if (current != to)
		{
			action(to - current);
		}
	}

	public static IEnumerator RepeatWhile(System.Func<bool> condition, System.Action action)
	{
		// The condition is checked first, so if it is false at the start, action never runs.
		while (condition())
		{
			if (action != null)
				action();

			yield return null;
		}
	}
}
