// Stand-in for NGUI's UILabel (plain GUI stand-in; keeps its text).
public class UILabel : UIWidget
{
	public string text;
}
