// Stand-in for the Unity engine: the orientation the screen is drawn in.
namespace UnityEngine
{
	public enum ScreenOrientation { LandscapeLeft = 3, AutoRotation = 5 }
}
