// Stand-in for the Unity engine: a leaderboard score in the Social API.
namespace UnityEngine.SocialPlatforms
{
	public interface IScore
	{
	}
}
