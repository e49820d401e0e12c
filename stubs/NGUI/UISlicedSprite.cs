// Stand-in for NGUI: a nine-sliced sprite.
public class UISlicedSprite : UISprite
{
}
