// Stand-in for the Unity engine: Game Center's extra calls on the Social API.
using System;

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform
	{
		public static void ResetAllAchievements(Action<bool> callback) { Social.ResetAchievements(callback); }
	}
}
