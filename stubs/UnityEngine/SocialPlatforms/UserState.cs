// Stand-in for the Unity engine: a social user's online state.
namespace UnityEngine.SocialPlatforms
{
	public enum UserState { Online = 0, Offline = 3 }
}
