// Stand-in for NGUI: a sprite drawn from an atlas by name.
public class UISprite : UIWidget
{
	public string spriteName;
}
