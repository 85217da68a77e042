// Stand-in for the NGUI plug-in's UIPopupList: a list of items and the selected one, raising onChange.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	/// <summary>The list whose onChange is running.</summary>
	public static UIPopupList current;

	public List<string> items = new List<string>();
	[NonSerialized] public List<EventDelegate> onChange = new List<EventDelegate>();

	public string value
	{
		get;
		set
		{
			if (field == value) return;
			field = value;
			UIPopupList previous = current;
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = previous;
			}
		}
	}
}
