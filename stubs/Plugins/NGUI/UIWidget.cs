// Stand-in for the NGUI plug-in's UIWidget: a rect with a width in pixels.
using UnityEngine;

public class UIWidget : UIRect
{
	public bool hideIfOffScreen;

	public int width { get; set; }

	/// <summary>Snaps the local position to whole pixels; there is no atlas here to take a native size from.</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y), Mathf.RoundToInt(p.z));
	}
}
