// Stand-in for the NGUI plug-in's UIRect: the base of widgets, with alpha, anchors and the parent rect.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>One side's anchor: the target it follows and a pixel offset from it.</summary>
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public int absolute;
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();

	[SerializeField] float mAlpha = 1f;

	public virtual float alpha
	{
		get { return mAlpha; }
		set { mAlpha = value; }
	}

	/// <summary>The nearest UIRect above this one, or null.</summary>
	public UIRect parent
	{
		get
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				UIRect r = t.GetComponent<UIRect>();
				if (r != null) return r;
			}
			return null;
		}
	}

	/// <summary>Anchors the sides to the target with no offset.</summary>
	public void SetAnchor(Transform t)
	{
		leftAnchor.target = t;
		leftAnchor.absolute = 0;
		rightAnchor.target = t;
		rightAnchor.absolute = 0;
	}
}
