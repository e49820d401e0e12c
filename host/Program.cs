using System;
using UnityEngine;

// Plays the Unity player's part for the first scene: registers the prefabs and scenes, builds the
// first scene's objects, and runs frames at 30 a second until the game asks for the next scene.
public static class Program
{
	static NStart sStart;

	// An engine asset loaded through Resources; an active one wakes its clones.
	static void Prefab<T>(string path, bool active) where T : Component
	{
		GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		go.SetActive(false);
		go.AddComponent<T>();
		StandInPlayer.RegisterResource(path, go);
		go.SetActive(active);
	}

	// A splash logo on its own panel, shown for three seconds.
	static NSplashLogo Logo(string name, NPlatform.NMARKET market, bool demoOnly)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		NSplashLogo logo = go.AddComponent<NSplashLogo>();
		logo.mPanel = go.AddComponent<UIPanel>();
		logo.mDisplayTime = 3.0f;
		logo.mTargetMarket = market;
		logo.mDemoOnly = demoOnly;
		go.SetActive(true);
		return logo;
	}

	// The first scene: NStart with a logo for all markets, one for another market, one for the demo.
	static void BuildFirstScene()
	{
		GameObject go = new GameObject("NStart");
		go.SetActive(false);
		sStart = go.AddComponent<NStart>();
		sStart.mLogoList.Add(Logo("LogoAllMarkets", NPlatform.NMARKET.NPLATFORM_ALL, false));
		sStart.mLogoList.Add(Logo("LogoAppStore", NPlatform.NMARKET.NPLATFORM_APPSTORE, false));
		sStart.mLogoList.Add(Logo("LogoDemo", NPlatform.NMARKET.NPLATFORM_ALL, true));
		go.SetActive(true);
	}

	public static int Main()
	{
		Prefab<NAppProfile>("Prefab/Global/PFNAppProfile", true);
		Prefab<NAdManager>("Prefab/Misc/PFAdsManager", false);
		// Build order, as NStageProfile.NStageIndex numbers the scenes.
		StandInPlayer.RegisterScene("P9_Start", BuildFirstScene);
		StandInPlayer.RegisterScene("P9_NMenu", null);
		StandInPlayer.RegisterScene(LevelLoadManager.LoadingLevelScene, null);
		for (int i = 1; i <= NStageProfile.MAX_STAGES; i++) StandInPlayer.RegisterScene("P9_Stage" + i, null);
		BuildFirstScene();
		string prefs = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH");
		Console.WriteLine("Scene " + Application.loadedLevelName + ", prefs " + (string.IsNullOrEmpty(prefs) ? "PlayerPrefs.txt" : prefs));

		NSplashLogo shown = null;
		for (int frame = 1; frame <= 30 * 60; frame++)
		{
			StandInPlayer.Frame(1.0f / 30.0f);
			if (Application.loadedLevelName != "P9_Start")
			{
				NAppProfile profile = NAppProfile.GetInstance();
				Console.WriteLine("Profile loaded: version " + profile.AppProfileVersion + ", music " + profile.MusicVolume + ", sound " + profile.SoundVolume
					+ ", input " + profile.InputType + ", HQ graphics " + profile.HQGraphics);
				Console.WriteLine("Next stage " + profile.NextStageName + ", scene asked for: " + Application.loadedLevelName + " (frame " + frame + ")");
				return 0;
			}
			foreach (NSplashLogo logo in sStart.mLogoList)
			{
				if (logo.Alpha <= 0.0f) continue;
				if (logo != shown) Console.WriteLine("Logo shown: " + logo.name);
				shown = logo;
				if (frame % 15 == 0) Console.WriteLine("  " + logo.name + " alpha " + logo.Alpha.ToString("0.00"));
			}
		}
		Console.WriteLine("No scene was asked for.");
		return 1;
	}
}
