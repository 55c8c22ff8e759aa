// Stand-in for NGUI's UISprite (plain GUI stand-in; keeps its sprite name and atlas).
public class UISprite : UIWidget
{
	public string spriteName;
	public UIAtlas atlas;
}
