using System;
using System.Collections.Generic;

/// <summary>
/// Events by type: every listener of T is called with each value triggered.
/// </summary>
public static class EventManager<T>
{
	private static readonly List<Action<T>> listeners = new List<Action<T>>();

	public static void StartListening(Action<T> listener)
	{
		listeners.Add(listener);
	}

	public static void StopListening(Action<T> listener)
	{
		listeners.Remove(listener);
	}

	public static void TriggerEvent(T value)
	{
		// A snapshot, so listeners may stop listening while the event runs; one removed meanwhile is
		// not called.
		foreach (var listener in listeners.ToArray())
		{
			if (listeners.Contains(listener)) listener(value);
		}
	}
}
