// Stand-in for the Unity engine: a score kept in memory once reported.
namespace UnityEngine.SocialPlatforms
{
	internal class Score : IScore
	{
		public string leaderboardID { get; set; }
		public long value { get; set; }

	}
}
