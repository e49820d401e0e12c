// Stand-in for 2D Toolkit: the plain sprite component.
public class tk2dSprite : tk2dBaseSprite
{
}
