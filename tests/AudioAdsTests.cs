/*
 * Checks the menu-side services: interstitial ads on returning to the menu, analytics session
 * logging, sound effect volume and pooling, and the choice of SD or HD assets by screen size. Each
 * test builds its objects through the base class helpers, advances frames, then asserts on the log
 * text, on the audio sources that are playing, or on replaced assets and scales. ReturnToMenu
 * writes the profile settings before the menu scene opens, so the ad decision made when the menu
 * starts sees them.
 */
using UnityEngine;
using Xunit;

public class AudioAdsTests : InfoMenuSceneTest
{
	/// <summary>The profile made at the start; a stage played for the given time, then the menu scene opening at firstMenu.</summary>
	NAdManager ReturnToMenu(string firstMenu, float secondsPlayed, bool adsAllowed)
	{
		// The profile is created first so the settings below are in place before time passes and
		// before the menu scene reads them.
		NAppProfile.InitializeNAppProfile(true);
		NAppProfile profile = NAppProfile.GetInstance();
		profile.AllowedToShowAds = adsAllowed;
		profile.mMainMenuFirstMenuName = firstMenu;
		// Advances play time by the whole span in one step; in these tests the ad interval is
		// measured against this span.
		StandInPlayer.Frame(secondsPlayed);
		MenuScene();
		Frames(2);
		return profile.mAdsManager;
	}

	static AudioSource Playing(AudioClip clip)
	{
		// Looks through every live AudioInstance for a source that is playing the clip. It returns
		// null when there is none, which the tests use to show that a sound was dropped or muted.
		foreach (Object o in Object.FindObjectsOfType(typeof(AudioInstance)))
		{
			AudioSource s = ((AudioInstance)o).GetComponent<AudioSource>();
			if (s.isPlaying && s.clip == clip) return s;
		}
		return null;
	}

	[Fact]
	public void AnAdIsShownOnReturnToTheMenuOnceTheIntervalHasPassedAndLogged()
	{
		NAdManager ads = ReturnToMenu("NMenuPlay", 200f, true);

		Assert.Contains("ChartBoost: init", Log);
		// No interstitial is cached, so the other network shows it.
		Assert.Equal(1, LogCount("AdBuddiz: show ad"));
		// The ad that was shown is also logged once as an analytics event, and right after showing
		// it the manager does not want another ad.
		Assert.Equal(1, LogCount("Flurry: event ad_adbuddiz"));
		Assert.False(ads.ShouldShowAd());
	}

	/// <summary>
	/// Each row removes one condition for an ad: the title menu after 200 s, the play menu after
	/// only 100 s, and the play menu after 200 s with ads off. The last row also expects the ad
	/// manager's object to be inactive.
	/// </summary>
	[Theory]
	[InlineData("NMenuTitle", 200f, true)]
	[InlineData("NMenuPlay", 100f, true)]
	[InlineData("NMenuPlay", 200f, false)]
	public void NoAdOnTheTitleWithinTheIntervalOrWhereAdsAreOff(string firstMenu, float secondsPlayed, bool adsAllowed)
	{
		NAdManager ads = ReturnToMenu(firstMenu, secondsPlayed, adsAllowed);

		Assert.DoesNotContain("show ad", Log);
		Assert.DoesNotContain("event ad_", Log);
		Assert.Equal(adsAllowed, ads.gameObject.activeSelf);
	}

	[Fact]
	public void AnalyticsLogsTheSessionPageViewFirstEventOnceAndTimedEvents()
	{
		StandInPlayer.RegisterScene("P9_Start", null);
		StandInPlayer.RegisterScene(LevelLoadManager.LoadingLevelScene, null);
		NSplashLogo logo = Build<NSplashLogo>("Logo", l => { l.mPanel = l.gameObject.AddComponent<UIPanel>(); l.mDisplayTime = 0.5f; });
		Build<NStart>("NStart", s => s.mLogoList.Add(logo));
		FramesUntil(() => Application.loadedLevelName == LevelLoadManager.LoadingLevelScene);
		NAppProfile profile = NAppProfile.GetInstance();
		profile.mFlurry.DoFirstEvent();
		profile.mFlurry.LogEvent("NSTAGE_1", true);
		profile.mFlurry.EndTimedEvent("NSTAGE_1");
		// Quitting closes the session, so the session start, the page view and AppLaunched must
		// each appear exactly once over the whole run.
		StandInPlayer.Quit();

		Assert.Equal(1, LogCount("Flurry: start session"));
		Assert.Equal(1, LogCount("Flurry: page view"));
		Assert.Equal(1, LogCount("Flurry: event AppLaunched"));
		Assert.Contains("Flurry: event AppLaunched id=" + profile.vUniqueIdentifier + " device=", Log);
		Assert.Contains(" ver=1.1.2", Log);
		Assert.Contains("Flurry: event NSTAGE_1 (timed)", Log);
		Assert.Contains("Flurry: end timed event NSTAGE_1", Log);
		Assert.Equal(1, LogCount("Flurry: end session"));
	}

	[Fact]
	public void EffectsPlayAtTheProfilesSoundVolumeAndDelayedOnesAfterTheirDelay()
	{
		NMenuManager menu = MenuScene();
		NAppProfile.GetInstance().SoundVolume = 0.5f;
		Frames(1);

		menu.PlayMenuButtonConfirm();
		// Here and below, the assertions imply that the confirm sound plays at a fifth of the
		// profile volume: 0.5 gives 0.1, and 0.8 gives 0.16.
		Assert.Equal(0.1f, Playing(mConfirmClip).volume, 4);

		// The popup shows 0.2 s after the achievement, and its sound follows 0.35 s later.
		menu.ShowAchievementPopup(new NAchievementsProfile.NAchievement("ace", 10, "Ace", "", ""));
		// Fourteen frames stop short of the 0.55 s total, so the achievement sound has not started
		// yet. Four more frames pass that total, and the sound plays at 0.35, which is 0.7 of the
		// 0.5 volume.
		Frames(14);
		Assert.Null(Playing(mAchievementClip));
		Frames(4);
		Assert.Equal(0.35f, Playing(mAchievementClip).volume, 4);
	}

	[Fact]
	public void ABusyPoolDropsTheEffectAndAFinishedInstanceIsReused()
	{
		MenuScene();
		Frames(1);
		// Ten one-second clips take every pooled instance, so the confirm sound that follows finds
		// none free and is dropped.
		for (int i = 0; i < 10; i++) mAudio.PlaySoundEffect(new AudioClip { length = 1f });
		mAudio.PlaySoundEffect(mConfirmClip);
		Assert.Null(Playing(mConfirmClip));

		// After 31 frames the one-second clips have ended, so a finished instance is handed out
		// again.
		Frames(31);
		mAudio.PlaySoundEffect(mConfirmClip);
		Assert.Equal(0.6f, Playing(mConfirmClip).volume, 4);
	}

	[Fact]
	public void ASoundVolumeOfZeroMutesEffectsUntilTheVolumeIsRaised()
	{
		NMenuManager menu = MenuScene();
		NAppProfile.GetInstance().SoundVolume = 0f;
		Frames(1);
		menu.PlayMenuButtonConfirm();
		Assert.Null(Playing(mConfirmClip));

		mAudio.UpdateSoundVolume(0.8f);
		menu.PlayMenuButtonConfirm();
		Assert.Equal(0.16f, Playing(mConfirmClip).volume, 4);
		Assert.Equal(0.8f, NAppProfile.GetInstance().SoundVolume);
	}

	/// <summary>
	/// 480x320 matches the first resolution entry, so the SD atlas and font replace the referenced
	/// ones and the sprite scales to 0.5. 960x640 keeps HD at scale 1. 1024x768 matches neither
	/// entry, so the sprite keeps the 3x scale set below.
	/// </summary>
	[Theory]
	[InlineData(480, 320, true, 0.5f)]
	[InlineData(960, 640, false, 1.0f)]
	[InlineData(1024, 768, false, 3.0f)]
	public void TheScreenSizePicksSDOrHDAssetsAndTheSpriteLayout(int width, int height, bool sd, float spriteWidth)
	{
		Screen.SetResolution(width, height, true);
		UIAtlas sdAtlas = Prefab("Fonts/SD/GameAtlas", typeof(UIAtlas)).GetComponent<UIAtlas>();
		UIFont sdFont = Prefab("Fonts/SD/GameFont", typeof(UIFont)).GetComponent<UIFont>();
		UIAtlas atlas = Under<UIAtlas>("GameAtlas", null);
		UIFont font = Under<UIFont>("GameFont", null);
		UISprite sprite = Under<UISprite>("Frame", null);
		sprite.transform.localScale = new Vector3(3f, 3f, 1f);
		Build<NResolutionChanger>("ResolutionChanger", r =>
		{
			r.mAtlasInfos.Add(new NResolutionChanger.NAtlasInfo { mSDAtlasName = "GameAtlas", mReferencedAtlas = atlas });
			r.mAtlasInfos.Add(new NResolutionChanger.NAtlasInfo { mSDAtlasName = "" });
			r.mFontInfos.Add(new NResolutionChanger.NFontInfo { mSDFontName = "GameFont", mReferencedFont = font });
		});
		Build<NResolutionAdapter>("ResolutionAdapter", a =>
		{
			a.mSprite = sprite;
			a.mResolutionData.Add(new NResolutionAdapter.NResolutionData { mScreenWidth = 480, mScreenHeight = 320, mSpriteWidth = 0.5f, mSpriteHeight = 0.5f });
			a.mResolutionData.Add(new NResolutionAdapter.NResolutionData { mScreenWidth = 960, mScreenHeight = 640, mSpriteWidth = 1f, mSpriteHeight = 1f });
		});
		Frames(1);

		Assert.Same(sd ? sdAtlas : null, atlas.replacement);
		Assert.Same(sd ? sdFont : null, font.replacement);
		Assert.Equal(new Vector3(spriteWidth, spriteWidth, 1f), sprite.transform.localScale);
	}
}
