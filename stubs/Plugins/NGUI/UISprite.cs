// Stand-in for the NGUI plug-in's UISprite: a widget that keeps the name of its atlas sprite.

public class UISprite : UIWidget
{
	public string spriteName { get; set; }
}
