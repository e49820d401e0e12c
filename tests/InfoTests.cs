/*
 * Drives the info menu of the menu scene frame by frame. The base class builds the scene objects
 * and the prefabs the game loads by path, sends console output into a log, and runs frames until a
 * condition holds. InfoTests adds the title and info menus with their news, games and credits
 * pages. Each news test serves a JSON body from a NewsServer and points WWW_BASE_URL at it. It
 * then opens Info from the title and waits for the news grid or the log to change, and Dispose
 * puts the console back and clears WWW_BASE_URL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The menu scene as it holds its objects (level data, audio manager, achievement popup and
/// NMenuManager over a root menu), the global prefabs the profile loads, and the console captured.
/// </summary>
public abstract class InfoMenuSceneTest : GameTest
{
	/// <summary>
	/// Kept so Dispose can put the original writer back after the constructor sends Console output
	/// into mLog.
	/// </summary>
	readonly TextWriter mConsole = Console.Out;
	readonly StringWriter mLog = new StringWriter();
	protected readonly AudioClip mConfirmClip = new AudioClip { name = "confirm", length = 0.5f };
	protected readonly AudioClip mAchievementClip = new AudioClip { name = "achievement", length = 1.0f };
	protected AudioManager mAudio;

	protected InfoMenuSceneTest()
	{
		// From here on, everything the game writes to the console lands in mLog, which Log and
		// LogCount read.
		Console.SetOut(mLog);
		// The profile and audio-instance prefabs are switched on after registering; the ads prefab
		// stays inactive as Prefab leaves it.
		Prefab("Prefab/Global/PFNAppProfile", typeof(NAppProfile)).SetActive(true);
		Prefab("Prefab/Misc/PFAdsManager", typeof(NAdManager));
		Prefab("Prefab/Audio/PFAudioInstance", typeof(AudioInstance)).SetActive(true);
	}

	public override void Dispose()
	{
		Console.SetOut(mConsole);
		// Clears the base URL that Serve set, so a later test does not inherit this test's server
		// address.
		Environment.SetEnvironmentVariable("WWW_BASE_URL", null);
		base.Dispose();
	}

	protected string Log { get { return mLog.ToString(); } }

	protected int LogCount(string text)
	{
		// Counts occurrences of text in the log: splitting yields one more piece than matches,
		// e.g. "a,b,a" split on "a" gives "", ",b," and "", which is 3 pieces, so 2.
		return Log.Split(new[] { text }, StringSplitOptions.None).Length - 1;
	}

	/// <summary>A prefab as Resources holds it: built inactive, registered, out of the scene.</summary>
	protected static GameObject Prefab(string path, params Type[] components)
	{
		// Names the object after the last path segment, e.g. "Prefab/Misc/PFAdsManager" gives
		// "PFAdsManager"; a path with no slash gives LastIndexOf -1, so the whole path.
		GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		// Deactivated before components are added, so Unity holds back their Awake while the
		// object sits registered.
		go.SetActive(false);
		foreach (Type t in components) go.AddComponent(t);
		StandInPlayer.RegisterResource(path, go);
		return go;
	}

	protected static T Menu<T>(string name, Action<T> setFields = null) where T : NMenu
	{
		// Each menu gets its name and an Animation component before setFields runs, so setFields
		// can rely on both.
		return Build<T>(name, m =>
		{
			m.mMenuName = name;
			m.gameObject.AddComponent<Animation>();
			if (setFields != null) setFields(m);
		});
	}

	protected static T Under<T>(string name, Component parent) where T : Component
	{
		GameObject go = new GameObject(name);
		// With a null parent the object stays at the scene root.
		if (parent != null) go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Builds the scene in a fixed order: level data, the audio manager with both clips (kept in
	/// mAudio), the achievement popup with its name label, a root menu over menus, and last the
	/// NMenuManager wired to root and popup.
	/// </summary>
	protected NMenuManager MenuScene(params NMenu[] menus)
	{
		Build<NLevelData>("LevelData");
		mAudio = Build<AudioManager>("PFAudioManager", a => { a.mSoundButtonConfirm = mConfirmClip; a.mSoundAchievement = mAchievementClip; });
		NAchievementPopup popup = Build<NAchievementPopup>("AchievementPopup", p =>
		{
			p.gameObject.AddComponent<Animation>();
			p.mNameLabel = Under<UILabel>("Name", p);
		});
		NMenu root = Build<NMenu>("MenuRoot", r => { r.mMenuName = "MenuRoot"; r.mChildMenus.AddRange(menus); });
		// Menus become children of the root both in its mChildMenus list and in the transform
		// hierarchy.
		foreach (NMenu m in menus) m.transform.parent = root.transform;
		return Build<NMenuManager>("NMenuManager", m => { m.mMenuRoot = root; m.mAchievementPopup = popup; });
	}

	/// <summary>Runs frames (letting the background web request go on) until done holds.</summary>
	protected static void FramesUntil(Func<bool> done)
	{
		// Stops at the first round where done is true, or after 1000 rounds of one frame plus a 5
		// ms sleep. It returns without failing either way, so the caller's asserts report a
		// timeout.
		for (int i = 0; i < 1000 && !done(); i++)
		{
			Frames(1);
			Thread.Sleep(5);
		}
	}
}

public class InfoTests : InfoMenuSceneTest
{
	/// <summary>
	/// The news path the tests serve and expect the game to request.
	/// </summary>
	const string AndroidNews = "/jam/game/news/jamnews_android.json";
	NMenuTitle mTitle;
	NMenuInfo mInfo;
	NMenuInfoNews mNews;
	NMenuInfoGames mGames;
	NMenuInfoCredits mCredits;

	public InfoTests()
	{
		// The news entry prefab gets a date and a message label before it is activated.
		GameObject entry = Prefab("Prefab/NMenu/Info/PFNewsEntry", typeof(NMenuNewsEntry), typeof(UIDragPanelContents));
		NMenuNewsEntry e = entry.GetComponent<NMenuNewsEntry>();
		e.mTitleLabel = Under<UILabel>("Date", e);
		e.mMessageLabel = Under<UILabel>("Message", e);
		entry.SetActive(true);
	}

	NewsServer Serve(string path, string body)
	{
		// Callers dispose the returned server with using, while Dispose clears the URL.
		NewsServer server = new NewsServer(new Dictionary<string, string> { { path, body } });
		Environment.SetEnvironmentVariable("WWW_BASE_URL", server.BaseUrl);
		return server;
	}

	/// <summary>Builds the menu scene with the title and info menus, and taps Info on the title.</summary>
	void OpenInfo()
	{
		mNews = Menu<NMenuInfoNews>("NMenuInfoNews", n =>
		{
			n.mMenuButtonBG = Under<UISprite>("NewsTabBG", null);
			n.mDragPanel = Under<UIDraggablePanel>("Panel", n);
			n.mGrid = Under<UIGrid>("Grid", n.mDragPanel);
		});
		mGames = Menu<NMenuInfoGames>("NMenuInfoGames", g => g.mMenuButtonBG = Under<UISprite>("GamesTabBG", null));
		mCredits = Menu<NMenuInfoCredits>("NMenuInfoCredits", c => c.mMenuButtonBG = Under<UISprite>("CreditsTabBG", null));
		mInfo = Menu<NMenuInfo>("NMenuInfo", i =>
		{
			i.mChildMenus.AddRange(new NMenu[] { mNews, mGames, mCredits });
			i.mNewsGO = Under<BoxCollider>("NewsTab", i).gameObject;
			i.mGamesGO = Under<BoxCollider>("GamesTab", i).gameObject;
			i.mCreditsGO = Under<BoxCollider>("CreditsTab", i).gameObject;
			// The info menu's news and credits backgrounds are the same sprites as the pages'
			// mMenuButtonBG, so colour asserts on a page also cover its tab.
			i.mNewsBG = mNews.mMenuButtonBG;
			i.mCreditsBG = mCredits.mMenuButtonBG;
		});
		// Menu does not parent the pages, so they are placed under the info menu here.
		foreach (NMenu m in mInfo.mChildMenus) m.transform.parent = mInfo.transform;
		mTitle = Menu<NMenuTitle>("NMenuTitle");
		MenuScene(mTitle, mInfo);
		// The title must be open before OnInfoButton is called, and the info menu must be open
		// before the tests inspect it.
		FramesUntil(() => mTitle.IsMenuOpened);
		mTitle.OnInfoButton();
		FramesUntil(() => mInfo.IsMenuOpened);
	}

	[Fact]
	public void NewsListsOneEntryPerDatedMessageOfTheServedFile()
	{
		using (NewsServer server = Serve(AndroidNews,
			"{\"news\":[{\"date\":\"1 May\",\"msg\":\"Stage 9 is out\"},{\"date\":\"2 May\"},{\"date\":\"3 May\",\"msg\":\"Double enerjules\"}]}"))
		{
			OpenInfo();
			Transform grid = mNews.mGrid.transform;
			// Waits for the first entry, then three more frames so all entries exist before
			// counting.
			FramesUntil(() => grid.childCount > 0);
			Frames(3);

			// Exactly one request, for the news path.
			Assert.Equal(new[] { AndroidNews }, server.Requests);
			Assert.True(mNews.IsMenuOpened);
			// The item without a message is skipped; each entry keeps its item's index in its name.
			Assert.Equal(2, grid.childCount);
			NMenuNewsEntry first = grid.GetChild(0).GetComponent<NMenuNewsEntry>();
			NMenuNewsEntry second = grid.GetChild(1).GetComponent<NMenuNewsEntry>();
			Assert.Equal(new[] { "1 May", "Stage 9 is out" }, new[] { first.mTitleLabel.text, first.mMessageLabel.text });
			Assert.Equal(new[] { "3 May", "Double enerjules" }, new[] { second.mTitleLabel.text, second.mMessageLabel.text });
			// The second entry comes from item index 2, so its name ends in 2.
			Assert.EndsWith("2", second.name);
			// Entries are wired to drag with the news panel.
			Assert.Same(mNews.mDragPanel, second.GetComponent<UIDragPanelContents>().draggablePanel);
		}
	}

	[Fact]
	public void NewsFromAServerErrorLeavesNoEntries()
	{
		// The server holds another path only, so the game's request for the news path gets nothing
		// it can parse.
		using (Serve("/elsewhere/news.json", "{\"news\":[{\"date\":\"1 May\",\"msg\":\"x\"}]}"))
		{
			OpenInfo();
			FramesUntil(() => Log.Contains("Unable to parse Json"));
			Frames(3);

			Assert.Contains("Unable to parse Json", Log);
			Assert.Equal(0, mNews.mGrid.transform.childCount);
			Assert.True(mNews.IsMenuOpened);
			// The failure shows as a parse message, not an exception, and the page still opens
			// with an empty grid.
			Assert.DoesNotContain("Exception", Log);
		}
	}

	[Fact]
	public void InfoTabsSwitchPanelsAndGameLinksOpenTheirPages()
	{
		// An empty news list, so only tab behaviour is under test.
		using (Serve(AndroidNews, "{\"news\":[]}"))
		{
			OpenInfo();
			// Outside the App Store the games tab is hidden and news and credits fill the row.
			Assert.False(mInfo.mGamesGO.activeSelf);
			// With the games tab hidden, news and credits sit at ±181 and the news background
			// spans 362, which is twice 181.
			Assert.Equal(new[] { -181f, 181f }, new[] { mInfo.mNewsGO.transform.localPosition.x, mInfo.mCreditsGO.transform.localPosition.x });
			Assert.Equal(362f, mInfo.mNewsBG.transform.localScale.x);
			Assert.Equal(350f, mInfo.mCreditsGO.GetComponent<BoxCollider>().size.x);
			Assert.True(mNews.IsMenuOpened);
			Assert.Equal(Color.yellow, mNews.mMenuButtonBG.color);

			mInfo.OnCreditsButton();
			Frames(2);
			Assert.True(mCredits.IsMenuOpened);
			Assert.True(mNews.IsMenuClosed);
			Assert.Equal(Color.yellow, mCredits.mMenuButtonBG.color);
			// The news tab drops to its unselected colour once credits is chosen.
			Assert.Equal((Color)new Color32(141, 165, 255, 245), mNews.mMenuButtonBG.color);

			mInfo.OnGamesButton();
			Frames(2);
			Assert.True(mGames.IsMenuOpened);
			Assert.True(mCredits.IsMenuClosed);
			List<string> opened = new List<string>();
			// Each link is called in turn and the last opened URL is read right after, so the list
			// order matches the button order.
			foreach (Action link in new Action[] { mInfo.On7CitiesButton, mInfo.OnTapFuButton, mInfo.OnSantaHopButton })
			{
				link();
				opened.Add(StandInPlayer.LastOpenedURL);
			}
			Assert.Equal(new[] { "http://itunes.com/apps/7cities", "http://itunes.com/apps/tap-fu", "http://itunes.com/apps/santahop" }, opened);
			// Analytics events are checked through the text they write to the log.
			Assert.Contains("Flurry: event menuInfoGames", Log);
			Assert.Contains("Flurry: event buttonTapFu", Log);

			mInfo.OnCloseButton();
			// The title takes several frames to reopen, so the test waits for it.
			FramesUntil(() => mTitle.IsMenuOpened);
			Assert.True(mInfo.IsMenuClosed);
		}
	}
}
