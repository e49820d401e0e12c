// Stand-in for NGUI: a tiled sprite.
public class UITiledSprite : UISprite
{
}
