// Stand-in for the Unity engine: an achievement kept in memory once reported.
using System;

namespace UnityEngine.SocialPlatforms
{
	internal class Achievement : IAchievement
	{
		public string id { get; set; }
		public double percentCompleted { get; set; }
		public bool completed { get { return percentCompleted >= 100.0; } }

		public void ReportProgress(Action<bool> callback) { Social.ReportProgress(id, percentCompleted, callback); }
	}
}
