// Stand-in for the NGUI plug-in's UICenterOnChild: centers a scroll view on a child and reports it through onCenter.
using System;
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	[NonSerialized] public Action<GameObject> onCenter;

	/// <summary>No scrolling here: the target counts as centered at once.</summary>
	public void CenterOn(Transform target)
	{
		if (target == null) return;
		if (onCenter != null) onCenter(target.gameObject);
	}
}
