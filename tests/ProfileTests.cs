/*
 * Saves the app and player profiles to this test's own prefs file, starts a fresh run against the
 * same file, and checks that each value written comes back; then it checks that the profile's
 * ResetAll returns them to defaults. It also checks the order in which stages and difficulties
 * unlock, and how a profile table's text round-trips and yields only defaults when empty or not in
 * its own serialized form. StartApp registers the needed prefabs under their resource paths before
 * the initializer runs. NewRun clears the engine and singletons but leaves the prefs path alone,
 * so a second StartApp reads what the first saved.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Job 3, save and load: the app and player profiles written to the prefs file and read back in a
/// new run; and the rules the profile classes hold.
/// </summary>
public class ProfileTests : GameTest
{
	// The app as a scene starts it (GameDirector / NMenuManager): NAppProfile from its prefab,
	// which loads everything. In the editor the first profile is made when no slot is used.
	static NAppProfile StartApp()
	{
		// The editor platform is set before initialising because, per the note above, the editor
		// is where a first profile is created when no slot is used.
		StandInPlayer.SetPlatform(RuntimePlatform.WindowsEditor);
		RegisterPrefab<NAppProfile>("Prefab/Global/PFNAppProfile");
		RegisterPrefab<NAdManager>("Prefab/Misc/PFAdsManager");
		NAppProfile.InitializeNAppProfile(true);
		return NAppProfile.GetInstance();
	}

	static void RegisterPrefab<T>(string path) where T : Component
	{
		// The object is named after the last path segment, so "Prefab/Global/PFNAppProfile" gives
		// "PFNAppProfile". It is kept inactive while the component is added, as in Build.
		GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		go.SetActive(false);
		go.AddComponent<T>();
		StandInPlayer.RegisterResource(path, go);
		go.SetActive(true);
	}

	// A new run of the player: engine and singletons fresh, the same prefs file.
	static void NewRun()
	{
		// PLAYERPREFS_PATH and mPrefsPath are not touched, so the prefs saved in the first run are
		// still there for the second.
		StandInPlayer.Reset();
		SetStatic(typeof(NAppProfile), "OnlyInstance", null);
		SetStatic(typeof(NPlatform), "NPlatformInstance", null);
		SetStatic(typeof(NInventoryManager), "ThisInstance", null);
		SetStatic(typeof(NStageProfile), "mStageProfiles", null);
	}

	[Fact]
	public void SavedProfileLoadsBackTheSameInANewRunAndResetClearsIt()
	{
		NAppProfile app = StartApp();
		app.MusicVolume = 0.25f;
		app.InputType = NAppProfile.STEERING_INPUT_TYPE.INPUT_TILT;
		app.HQGraphics = false;
		NPlayerProfile p = app.ActivePlayerProfile;
		p.AddTotalKills(42);
		p.AddFlightTime(3725);
		p.AddEJUnused(5000);
		p.AddEJUsed(1500);
		p.AddItemToInventory(NInventoryManager.GetInstance().CreateInventoryItemProfile(NInventoryManager.NITEM_WEAPON_JET_LASER));
		// One increment here; the reload expects 2.
		p.GetItemFromInventory(NInventoryManager.NITEM_WEAPON_JET_LASER).IncrementValue();
		// NSTAGE_DIFFICULTY_NONE on a locked stage opens its normal difficulty, which the reload
		// checks below.
		p.UnlockStage(NStageProfile.NStageIndex.NSTAGE2, NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_NONE);
		p.GetStagePlayerProfile(NStageProfile.NStageIndex.NSTAGE1).GetStageDifficulty(1).HighScore = 7300;
		p.AchievementsProfile.MarkAsAchieved("jamn", false, true);
		p.ObjectivesProfile.SetPendingActiveObjectives(3);
		// Everything must be written out before NewRun, since only the prefs file carries over
		// into the next run.
		app.SaveAll(true);

		NewRun();
		app = StartApp();
		p = app.ActivePlayerProfile;
		Assert.Equal(0.25f, app.MusicVolume);
		Assert.Equal(NAppProfile.STEERING_INPUT_TYPE.INPUT_TILT, app.InputType);
		Assert.False(app.HQGraphics);
		// With HQGraphics saved as false, loading is expected to set the engine's target frame
		// rate to 30.
		Assert.Equal(30, Application.targetFrameRate);
		Assert.Equal(42, p.TotalKills);
		Assert.Equal(3725, p.FlightTime);
		Assert.Equal(5000, p.PlayerEJUnused);
		Assert.Equal(1500, p.PlayerEJUsed);
		Assert.Equal(2, p.GetItemFromInventory(NInventoryManager.NITEM_WEAPON_JET_LASER).CurrentValue);
		// The test never chose a vehicle, yet after loading the active vehicle is expected to be
		// the jet.
		Assert.Equal(NInventoryManager.NITEM_VEHICLE_JET, p.ActiveVehicleProfile.ItemInfo.UniqueName);
		Assert.False(p.GetStagePlayerProfile(NStageProfile.NStageIndex.NSTAGE2).IsStageLocked(NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_NORMAL));
		Assert.Equal(7300, p.GetStagePlayerProfile(NStageProfile.NStageIndex.NSTAGE1).GetStageDifficulty(1).HighScore);
		NAchievementsProfile.NAchievement jamn = p.AchievementsProfile.GetAchievementByID("jamn");
		Assert.True(jamn.mAchieved);
		// Both the achieved flag and the waiting-for-upload flag survive the save and load.
		Assert.True(jamn.mRequiresUpload);
		Assert.Equal(3, p.ObjectivesProfile.NumPendingActive);

		// This is the app profile's own ResetAll, not the test base's. The player profile is
		// fetched again afterwards and checked against new-profile values.
		app.ResetAll();
		p = app.ActivePlayerProfile;
		Assert.Equal(0.0f, app.MusicVolume);
		Assert.Equal(NAppProfile.STEERING_INPUT_TYPE.INPUT_TOUCH, app.InputType);
		Assert.Equal(0, p.TotalKills);
		Assert.Equal(0, p.PlayerEJUnused);
		Assert.Null(p.GetItemFromInventory(NInventoryManager.NITEM_WEAPON_JET_LASER));
		Assert.True(p.GetStagePlayerProfile(NStageProfile.NStageIndex.NSTAGE2).IsStageLocked(NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_NORMAL));
		Assert.False(p.AchievementsProfile.GetAchievementByID("jamn").mAchieved);
		Assert.Equal(0, p.ObjectivesProfile.NumPendingActive);
	}

	static bool Locked(NPlayerProfile p, NStageProfile.NStageIndex stage, NStageDifficultyProfile.NStageDifficulty d)
	{
		return p.GetStagePlayerProfile(stage).IsStageLocked(d);
	}

	[Fact]
	public void StagesUnlockInOrder()
	{
		NPlayerProfile p = StartApp().ActivePlayerProfile;
		const NStageDifficultyProfile.NStageDifficulty None = NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_NONE,
			Normal = NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_NORMAL,
			Hard = NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_HARD,
			Insane = NStageDifficultyProfile.NStageDifficulty.NSTAGE_DIFFICULTY_INSANE;
		NStageProfile.NStageIndex s1 = NStageProfile.NStageIndex.NSTAGE1, s2 = NStageProfile.NStageIndex.NSTAGE2;
		// a new profile: stage 1 on normal only
		Assert.False(Locked(p, s1, Normal));
		Assert.True(Locked(p, s1, Hard));
		Assert.True(Locked(p, s2, Normal));
		// a stage reached opens its normal difficulty, a stage won then opens the harder ones
		Assert.Equal(s2, p.GetNextStageIndex(s1));
		// The first unlock of a locked stage opens only normal. A second call on the now-open
		// stage opens hard and insane as well.
		p.UnlockStage(s2, None);
		Assert.False(Locked(p, s2, Normal));
		Assert.True(Locked(p, s2, Hard));
		p.UnlockStage(s2, None);
		Assert.False(Locked(p, s2, Hard));
		Assert.False(Locked(p, s2, Insane));
		// one difficulty by number; the stage menu's paid unlock (-1) opens them all
		p.UnlockStage(NStageProfile.NStageIndex.NSTAGE3, 3);
		Assert.True(Locked(p, NStageProfile.NStageIndex.NSTAGE3, Normal));
		Assert.False(Locked(p, NStageProfile.NStageIndex.NSTAGE3, Insane));
		p.UnlockStage(NStageProfile.NStageIndex.NSTAGE4, -1);
		Assert.False(Locked(p, NStageProfile.NStageIndex.NSTAGE4, Normal));
		Assert.False(Locked(p, NStageProfile.NStageIndex.NSTAGE4, Hard));
		// the survival stage follows the last campaign stage, and nothing follows it
		Assert.Equal(NStageProfile.NStageIndex.NSTAGE6, p.GetNextStageIndex(NStageProfile.NStageIndex.NSTAGE5));
		Assert.Equal(NStageProfile.NStageIndex.NSTAGE_NONE, p.GetNextStageIndex(NStageProfile.NStageIndex.NSTAGE6));
		// the campaign is done once stages 1 to 5 are completed on any difficulty
		for (NStageProfile.NStageIndex s = s1; s <= NStageProfile.NStageIndex.NSTAGE5; s++)
		{
			Assert.False(p.AreAllCampaignStagesCompleted());
			// The loop relies on NSTAGE1 to NSTAGE5 being consecutive enum values. Each pass first
			// checks that the campaign is not yet done, then marks one stage completed: difficulty
			// 1 for stage 1 and difficulty 3 for the others. This shows that any one difficulty
			// counts.
			p.GetStagePlayerProfile(s).GetStageDifficulty(s == s1 ? 1 : 3).mStageStatus = NStageDifficultyProfile.StageStatus.STAGE_STATUS_COMPLETED;
		}
		Assert.True(p.AreAllCampaignStagesCompleted());
	}

	[Theory]
	[InlineData("intact")]
	[InlineData("empty")]
	[InlineData("foreign")]
	public void DamagedSavedTextReadsBackAsAnEmptyTable(string damage)
	{
		// The string holds a colon, hash, semicolon, backslash and newline, so an intact round
		// trip shows these survive serialization.
		NProfileTable saved = new NProfileTable();
		saved.SetInt("EJU", 5000);
		saved.SetString("PNAME", "Ace: #1; \\ \n");
		saved.SetFloat("MV", 0.25f);
		saved.SetBool("HQG", false);
		string text = saved.Serialize();
		if (damage == "empty") text = "";
		if (damage == "foreign") text = "EJU=5000";
		NProfileTable read = new NProfileTable();
		// OLD is set before Deserialize and reads as missing afterwards in every case, so
		// Deserialize replaces the table's contents rather than merging into them.
		read.SetInt("OLD", 1);
		read.Deserialize(text);
		bool intact = damage == "intact";
		Assert.Equal(intact ? 5000 : -1, read.GetInt("EJU", -1));
		Assert.Equal(intact ? "Ace: #1; \\ \n" : "none", read.GetString("PNAME", "none"));
		Assert.Equal(intact ? 0.25f : 1f, read.GetFloat("MV", 1f));
		// HQG was saved as false. Read with a default of true, it gives false only when the text
		// was intact.
		Assert.Equal(!intact, read.GetBool("HQG", true));
		Assert.Equal(-1, read.GetInt("OLD", -1));
	}
}
