// Stand-in for the NGUI plug-in's UILabel: a widget that keeps its text.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}
}
