// Stand-in for the Unity engine: a skinned mesh drawn on screen.
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer { }
}
