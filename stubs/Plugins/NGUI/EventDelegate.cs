// Stand-in for the NGUI plug-in's EventDelegate: a callback kept in the lists that widgets raise on a change.
// One set in a prefab names a script (its target) and a public method of it, as the inspector does.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;

	Callback mCallback;

	EventDelegate() { }

	public EventDelegate(Callback callback)
	{
		mCallback = callback;
	}

	public void Execute()
	{
		if (mCallback != null) mCallback();
		else if (mTarget != null && mMethodName != null) mTarget.GetType().GetMethod(mMethodName, Type.EmptyTypes).Invoke(mTarget, null);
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
