// Stand-in for the NGUI plug-in's UIGrid: a parent whose children are the grid's cells, in child order.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	/// <summary>Set to have Reposition run on the next Update.</summary>
	public bool repositionNow;

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform child in transform) list.Add(child);
		return list;
	}

	public Transform GetChild(int index)
	{
		List<Transform> list = GetChildList();
		return index >= 0 && index < list.Count ? list[index] : null;
	}

	/// <summary>Parents the transform under the grid and asks for a reposition.</summary>
	public void AddChild(Transform t)
	{
		if (t == null) return;
		t.parent = transform;
		repositionNow = true;
	}

	/// <summary>No layout here: only clears the request.</summary>
	public void Reposition()
	{
		repositionNow = false;
	}

	void Update()
	{
		if (repositionNow) Reposition();
	}
}
