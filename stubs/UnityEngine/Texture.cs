// Stand-in for the Unity engine: an image asset.
namespace UnityEngine
{
	public class Texture : Object
	{
	}
}
