// Stand-in for the NGUI plug-in's UISprite: a widget that keeps the name of its atlas sprite.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] string mSpriteName;

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}
}
