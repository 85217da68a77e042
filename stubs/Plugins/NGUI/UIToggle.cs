// Stand-in for the NGUI plug-in's UIToggle: an on/off value that raises onChange when it changes; one of
// a group turns the group's others off.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	/// <summary>Toggles of one group (not 0) are exclusive: one turned on turns the others off.</summary>
	public int group;

	static readonly List<UIToggle> s_Enabled = new List<UIToggle>();

	[SerializeField] bool mValue;

	void OnEnable() { s_Enabled.Add(this); }
	void OnDisable() { s_Enabled.Remove(this); }
	// A tap flips it; one of a group stays on when tapped again.
	void OnClick() { if (group == 0 || !mValue) value = !mValue; }

	public bool value
	{
		get { return mValue; }
		set
		{
			if (mValue == value) return;
			mValue = value;
			if (value && group != 0)
				foreach (UIToggle t in s_Enabled.ToArray())
					if (t != this && t.group == group) t.value = false;
			EventDelegate.Execute(onChange);
		}
	}
}
