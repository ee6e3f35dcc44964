// Replacement for NGUI UISprite: a widget showing an atlas sprite by name; only the name is kept.
public class UISprite : UIWidget
{
	string mSpriteName = "";

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}
}
