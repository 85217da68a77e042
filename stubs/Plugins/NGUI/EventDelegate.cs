// Stand-in for the NGUI plug-in's EventDelegate: a callback kept in the lists that widgets raise on a change.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;

	public EventDelegate(Callback callback)
	{
		mCallback = callback;
	}

	public void Execute()
	{
		if (mCallback != null) mCallback();
	}

	/// <summary>Adds the callback to the list unless it is there already; returns its entry.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null || callback == null) return null;
		foreach (EventDelegate d in list)
			if (d.mCallback == callback) return d;
		EventDelegate added = new EventDelegate(callback);
		list.Add(added);
		return added;
	}

	/// <summary>Calls every entry; a copy is walked so a callback may change the list.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray()) d.Execute();
	}
}
