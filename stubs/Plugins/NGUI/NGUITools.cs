// Stand-in for the NGUI plug-in's NGUITools: the helper that shows or hides an object.
using UnityEngine;

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}
}
