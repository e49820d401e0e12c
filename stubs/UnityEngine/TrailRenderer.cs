// Stand-in for the Unity engine: a trail drawn behind a moving object.
namespace UnityEngine
{
	public class TrailRenderer : Renderer
	{
	}
}
