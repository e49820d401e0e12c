using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 1 (first half): the first scene's splash logos, then the main menu through the loading
/// scene. Job 25: demo mode.
/// </summary>
public class StartTests : GameTest
{
	/// <summary>A prefab the game loads through Resources: an active one wakes its clones.</summary>
	internal static void Prefab(string path, Action<GameObject> build, bool active = true)
	{
		GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		go.SetActive(false);
		build(go);
		StandInPlayer.RegisterResource(path, go);
		go.SetActive(active);
	}

	internal static void Prefab<T>(string path, bool active = true) where T : Component { Prefab(path, go => go.AddComponent<T>(), active); }

	/// <summary>The global prefabs: the app profile and the (inactive) ad manager.</summary>
	internal static void RegisterGlobalPrefabs()
	{
		Prefab<NAppProfile>("Prefab/Global/PFNAppProfile");
		Prefab<NAdManager>("Prefab/Misc/PFAdsManager", false);
	}

	/// <summary>The first scene: NStart with its logos on panels, each shown for two seconds.</summary>
	static NStart BuildFirstScene(params (NPlatform.NMARKET market, bool demoOnly)[] logos)
	{
		RegisterGlobalPrefabs();
		foreach (string scene in new[] { "P9_Start", "P9_NMenu", "P9_LoadingScreen" }) StandInPlayer.RegisterScene(scene, null);
		return Build<NStart>("NStart", s =>
		{
			for (int i = 0; i < logos.Length; i++)
				s.mLogoList.Add(Build<NSplashLogo>("Logo" + i, l =>
				{
					l.mPanel = l.gameObject.AddComponent<UIPanel>();
					l.mDisplayTime = 2.0f;
					l.mTargetMarket = logos[i].market;
					l.mDemoOnly = logos[i].demoOnly;
				}));
		});
	}

	/// <summary>Runs frames and records, per frame, the index of the logo with alpha above 0 (-1 for none) and its alpha.</summary>
	static List<(int logo, float alpha)> Watch(NStart start, int frames)
	{
		List<(int, float)> seen = new List<(int, float)>();
		for (int f = 0; f < frames; f++)
		{
			Frames(1);
			int shown = start ? start.mLogoList.FindIndex(l => l.Alpha > 0.0f) : -1;
			seen.Add((shown, shown >= 0 ? start.mLogoList[shown].Alpha : 0.0f));
		}
		return seen;
	}

	[Fact]
	public void StartShowsThisMarketsLogosInTurnThenAsksForTheMenuThroughTheLoadingScene()
	{
		NProfileTable saved = new NProfileTable();
		saved.SetFloat(NAppProfile.KeySoundVolume, 0.25f);
		PlayerPrefs.SetString("JAMAppProfile", saved.Serialize());
		NStart start = BuildFirstScene((NPlatform.NMARKET.NPLATFORM_ALL, false), (NPlatform.NMARKET.NPLATFORM_APPSTORE, false),
			(NPlatform.NMARKET.NPLATFORM_ALL, true), (NPlatform.NMARKET.NPLATFORM_GOOGLEPLAY, false));

		List<(int logo, float alpha)> seen = Watch(start, 118);

		// Logo 0 (all markets) fades in over its first second and out over the next, then logo 3
		// (this market); the App Store logo and the demo-only logo never show.
		Assert.Equal((0, 0.5f), (seen[14].logo, (float)Math.Round(seen[14].alpha, 2)));
		Assert.Equal((0, 1.0f), (seen[29].logo, (float)Math.Round(seen[29].alpha, 2)));
		Assert.Equal((0, 0.5f), (seen[44].logo, (float)Math.Round(seen[44].alpha, 2)));
		Assert.Equal(3, seen[90].logo);
		Assert.True(seen[90].alpha > 0.95f);
		Assert.DoesNotContain(seen, s => s.logo == 1 || s.logo == 2);
		Assert.Equal("P9_Start", Application.loadedLevelName);

		Frames(5);
		NAppProfile profile = NAppProfile.GetInstance();
		Assert.Equal("P9_LoadingScreen", Application.loadedLevelName);
		Assert.Equal(("P9_NMenu", 1), (profile.NextStageName, profile.NextStageDifficulty));
		Assert.Equal(0.25f, profile.SoundVolume);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void DemoModeShowsTheDemoLogoAndTheDemoPanelLoadsTheGame(bool demo)
	{
		NAppProfile.DEMO_MODE = demo;
		NStart start = BuildFirstScene((NPlatform.NMARKET.NPLATFORM_ALL, true), (NPlatform.NMARKET.NPLATFORM_ALL, false));

		// The demo-only logo comes first, and shows only in a demo.
		Assert.Equal(demo ? 0 : 1, Watch(start, 30)[29].logo);

		// The demo panel's end sends DemoPanelFinished: only a demo loads the game from it.
		start.SendMessage("DemoPanelFinished");
		Frames(1);
		Assert.Equal(demo ? "P9_LoadingScreen" : "P9_Start", Application.loadedLevelName);
	}

	/// <summary>Gives each empty public object, widget or widget-array field its own child object, as the scene wires them.</summary>
	internal static T Wire<T>(T c, int depth = 2) where T : Component
	{
		if (c.GetComponent<Animation>() == null) c.gameObject.AddComponent<Animation>();
		foreach (FieldInfo f in c.GetType().GetFields())
		{
			Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t)) continue;
			Array a = f.FieldType.IsArray ? (Array)f.GetValue(c) : null;
			for (int i = 0; i < (a != null ? a.Length : 1); i++)
			{
				if ((a != null ? a.GetValue(i) : f.GetValue(c)) != null) continue;
				GameObject go = new GameObject(f.Name);
				go.transform.parent = c.transform;
				go.AddComponent<Animation>();
				object v = t == typeof(GameObject) ? go : (object)(go.GetComponent(t) ?? go.AddComponent(t));
				if (a != null) a.SetValue(v, i); else f.SetValue(c, v);
				if (depth > 0 && v is MonoBehaviour && t.Assembly == typeof(NStart).Assembly) Wire((Component)v, depth - 1);
			}
		}
		return c;
	}

	/// <summary>The menu scene: the menu manager, its root menu holding the given menus, and the achievement popup.</summary>
	static NMenu BuildMenuScene(params NMenu[] menus)
	{
		NMenu root = Build<NMenu>("MenuRoot", r => r.mMenuName = "MenuRoot");
		foreach (NMenu m in menus)
		{
			m.mMenuName = m.name;
			m.transform.parent = root.transform;
			root.mChildMenus.Add(m);
		}
		Build<NMenuManager>("NMenuManager", m =>
		{
			m.mMenuRoot = root;
			m.mAchievementPopup = Wire(new GameObject("Popup").AddComponent<NAchievementPopup>());
		});
		Frames(3);
		return root;
	}

	static T Menu<T>(string name) where T : NMenu { return Build<T>(name, m => Wire(m)); }

	[Fact]
	public void DemoInfoLinksToTheFullVersionAndGoesBackToTheTitle()
	{
		NAppProfile.DEMO_MODE = true;
		RegisterGlobalPrefabs();
		NMenuTitle title = Menu<NMenuTitle>("NMenuTitle");
		NMenuDemoInfo info = Menu<NMenuDemoInfo>("NMenuDemoInfo");
		BuildMenuScene(title, info);
		Assert.True(title.IsMenuOpened);

		title.SendMessage("OnInfoButton");
		Frames(3);
		Assert.True(info.IsMenuOpened && title.IsMenuClosed);

		info.SendMessage("OnJAMButton");
		Assert.StartsWith("http://itunes.apple.com/app/jam-jets-aliens-missiles", StandInPlayer.LastOpenedURL);
		info.SendMessage("OnCloseButton");
		Frames(3);
		Assert.True(title.IsMenuOpened && info.IsMenuClosed);
	}

	[Fact]
	public void DemoLocksTheFullVersionStagesAndLaunchesOnlyTheFirst()
	{
		NAppProfile.DEMO_MODE = true;
		StandInPlayer.SetPlatform(RuntimePlatform.WindowsEditor);
		RegisterGlobalPrefabs();
		StandInPlayer.RegisterScene("P9_NMenu", null);
		StandInPlayer.RegisterScene("P9_LoadingScreen", null);
		NMenuStage stage = Menu<NMenuStage>("NMenuStage");
		for (int i = 0; i < NStageProfile.MAX_STAGES; i++)
		{
			NStageProfile.NStageIndex index = NStageProfile.NStageIndex.NSTAGE1 + i;
			stage.mStageBoxes.Add(Build<NMenuStageBox>("Box" + i, b => Wire(b).mStageIndex = index));
			stage.mStageInfos.Add(Build<NMenuStageInfo>("Info" + i, b => Wire(b).mStageIndex = index));
		}
		BuildMenuScene(stage);
		NMenuManager.GetInstance().OpenMenu("NMenuStage", true);
		Frames(3);
		Assert.True(stage.IsMenuOpened);

		NMenuStageInfo info2 = stage.mStageInfos[1];
		stage.OnStageButton(stage.mStageBoxes[1].gameObject);
		Assert.Equal("This stage is only available in the full version.", info2.mDescription.text);
		Assert.Equal(("Locked", false, false), (info2.mUnlockButtonLabel.text, info2.mUnlockButton.isEnabled, info2.mLaunchButtonGO.activeSelf));
		stage.OnLaunchButton();
		Frames(30);
		Assert.Equal("P9_NMenu", Application.loadedLevelName);

		stage.OnStageButton(stage.mStageBoxes[0].gameObject);
		stage.OnLaunchButton();
		Frames(30);
		Assert.Equal("P9_LoadingScreen", Application.loadedLevelName);
		Assert.Equal("P9_Stage1", NAppProfile.GetInstance().NextStageName);
	}

	[Fact]
	public void DemoEndsTheCampaignWithTheDemoPanelAndLinksToTheFullVersion()
	{
		NAppProfile.DEMO_MODE = true;
		NMenuEndCampaign end = null;
		HUDManager hud = null;
		EffectsTests.Stage((scene, h) =>
		{
			end = Menu<NMenuEndCampaign>("NMenuEndCampaign");
			end.mMenuName = end.name;
			h.mMenuRoot = Build<NMenu>("HUDMenuRoot", r => r.mChildMenus.Add(end));
			end.transform.parent = h.mMenuRoot.transform;
			hud = h;
		});
		Frames(3);

		// In a demo the end of any stage opens the end-campaign menu (GameDirector.EndLevel).
		hud.LaunchEndCampaignMenu();
		Frames(3);
		Assert.True(end.IsMenuOpened);
		Assert.Equal((true, false), (end.mDemoGO.activeSelf, end.mFullGO.activeSelf));
		end.SendMessage("OnFullVersionButton");
		Assert.StartsWith("http://play.google.com/store/apps/details?id=", StandInPlayer.LastOpenedURL);
	}
}
