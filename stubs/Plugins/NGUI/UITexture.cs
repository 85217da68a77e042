// Stand-in for the NGUI plug-in's UITexture: a widget that shows one texture.
using UnityEngine;

public class UITexture : UIWidget
{
	public Texture mainTexture { get; set; }
}
