// Stand-in for the Unity engine: the running player (scenes, platform, URLs, quit).
namespace UnityEngine
{
	public static class Application
	{
		internal static int sLoadedLevel;
		internal static string sLoadedLevelName;

		// A player on a device unless StandInPlayer says otherwise.
		public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.Android;
		public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor; } }
		/// <summary>
		/// Always true here; in Unity it is false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static bool genuine { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		public static int loadedLevel { get { return sLoadedLevel; } }
		public static string loadedLevelName { get { return sLoadedLevelName ?? (StandInPlayer.sScenes.Count > 0 ? StandInPlayer.sScenes[0] : ""); } }

		static string Name(int index) { return index >= 0 && index < StandInPlayer.sScenes.Count ? StandInPlayer.sScenes[index] : null; }
		static AsyncOperation Ask(string name, bool additive)
		{
			if (name == null || !StandInPlayer.sScenes.Contains(name))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			StandInPlayer.sPendingLevel = name;
			StandInPlayer.sPendingAdditive = additive;
			return StandInPlayer.sPendingOp = new AsyncOperation(false);
		}
		public static void LoadLevel(string name) { Ask(name, false); }
		public static void LoadLevel(int index) { Ask(Name(index), false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Ask(name, true); }

		/// <summary>
		/// OpenURL only logs and records the URL, and Quit only sets a flag on StandInPlayer; in
		/// Unity they open the browser and close the player.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); StandInPlayer.LastOpenedURL = url; }
		public static void Quit() { StandInPlayer.QuitRequested = true; }
	}
}
