// Stand-in for the Unity engine: keyboard keys and buttons.
namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27, Space = 32, Mouse0 = 323
	}
}
