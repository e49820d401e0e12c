// Stand-in for the Unity engine: the screen's size and settings (960x640 unless SetResolution changes it).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; private set; } = 960;
		public static int height { get; private set; } = 640;
		public static float dpi { get; set; } = 326f;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		public static void SetResolution(int w, int h, bool full) { width = w; height = h; }

		internal static void Reset() { SetResolution(960, 640, true); dpi = 326f; orientation = ScreenOrientation.LandscapeLeft; sleepTimeout = SleepTimeout.SystemSetting; }
	}
}
