// Replacement for NGUI UILabel: a widget showing a text; the text is kept (null becomes "").
public class UILabel : UIWidget
{
	string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}
}
