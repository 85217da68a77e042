// Stand-in for the NGUI plug-in's UIButton: whether it takes clicks, mirrored on its collider; a click
// while enabled raises onClick.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}

	public bool isEnabled
	{
		get;
		set
		{
			field = value;
			Collider c = GetComponent<Collider>();
			if (c != null) c.enabled = value;
		}
	} = true;
}
