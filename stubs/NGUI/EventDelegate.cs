// Stand-in for the UI toolkit's EventDelegate: the callback lists that widgets fire when their value changes.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	readonly Callback mCallback;

	EventDelegate(Callback callback)
	{
		mCallback = callback;
	}

	public static void Add(List<EventDelegate> list, Callback callback)
	{
		foreach (var d in list)
		{
			if (d.mCallback == callback) return;
		}
		list.Add(new EventDelegate(callback));
	}

	public static void Remove(List<EventDelegate> list, Callback callback)
	{
		list.RemoveAll(d => d.mCallback == callback);
	}

	// Calls every callback in the list; a copy is walked, so callbacks may add or remove entries.
	public static void Execute(List<EventDelegate> list)
	{
		foreach (var d in list.ToArray())
		{
			d.mCallback();
		}
	}
}
