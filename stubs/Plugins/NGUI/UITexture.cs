// Stand-in for the NGUI plug-in's UITexture: a widget that shows one texture.
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField] Texture mTexture;

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}
}
