// Stand-in for the Unity engine: a mesh drawn on screen.
namespace UnityEngine
{
	public class MeshRenderer : Renderer { }
}
