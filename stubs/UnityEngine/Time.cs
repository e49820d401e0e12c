// Stand-in for the Unity engine: game time, advanced by StandInPlayer.Frame.
namespace UnityEngine
{
	/// <summary>
	/// The clock is advanced only by StandInPlayer.Frame and cleared by Reset.
	/// </summary>
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeSinceLevelLoad { get { return time - sLevelLoadTime; } }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;

		internal static float sLevelLoadTime;

		internal static void Reset()
		{
			deltaTime = unscaledDeltaTime = time = sLevelLoadTime = 0f;
			frameCount = 0; timeScale = 1f;
		}
	}
}
