/*
 * Statistics page that writes the active player's totals into label/value rows each time it opens,
 * formatting flight time as hours, minutes and seconds. Its menu button turns yellow only while
 * the social user is not authenticated, and returns to the normal colour on close. Opening and
 * closing finish only after the panel animation stops.
 */
using UnityEngine;

public class NMenuRecord : NMenu 
{
	/// <summary>
	/// Light cyan with slight transparency; NMenuAchievements restores its button to the same
	/// values.
	/// </summary>
	private static Color ColorNormal = new Color(141f/255f, 245f/255f, 1f, 245f/255f); 
	
	public UISprite 	mMenuButtonBG;
	
	/// <summary>
	/// RefreshFromProfile writes thirteen rows, indices 0 to 12, so the array in use must hold at
	/// least 13 assigned entries.
	/// </summary>
	public NMenuRecordEntry[] mRecordEntries = new NMenuRecordEntry[11];	
	
	public override void NOpen()
	{
		base.NOpen();
		RefreshFromProfile();
		
		PlayAnimation("NMenuRecordPanelIn");
		
		NSocial social = NAppProfile.GetInstance().ActiveSocial;
		if (social.UserAuthenticated) {
			mMenuButtonBG.color = ColorNormal;
		}
		else {
			mMenuButtonBG.color = Color.yellow;
		}
	}
	
	protected override bool IsReadyToFinishOpening()
	{
		if (base.IsReadyToFinishOpening()) {
			return !animation.isPlaying;
		}
		return false;
	}
	
	protected override bool IsReadyToFinishClosing()
	{
		if (base.IsReadyToFinishClosing()) {
			return !animation.isPlaying;
		}	
		return false;
	}
	
	protected override void InternalStartClosing()
	{
		PlayAnimation("NMenuRecordPanelOut");
		mMenuButtonBG.color = ColorNormal;
		
		base.InternalStartClosing();
	}
		
	/// <summary>
	/// Performs no bounds or null check, so every slot written to must be assigned.
	/// </summary>
	private void SetRecordEntry(int index, string name, string valueStr)
	{
		mRecordEntries[index].mLabel.text = name;
		mRecordEntries[index].mValue.text = valueStr;
	}
	
	private void RefreshFromProfile()
	{
		NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
		
		// Format the flight time
		int flightTime = playerProfile.FlightTime;
		// Splits whole seconds into parts. For example, 3725 gives hours 1, leaving 125, then
		// minutes 2, leaving 5, shown as "1h 2m 5s". Zero parts are dropped, so 3605 shows "1h
		// 5s".
		int hours = flightTime/3600;
		flightTime -= hours * 3600;
		int minutes = flightTime/60;
		flightTime -= minutes * 60;
		string flightTimeStr = string.Empty;
		if (hours > 0) {
			flightTimeStr = hours.ToString() + "h ";
		}
		if (minutes > 0) {
			flightTimeStr += minutes.ToString() + "m ";
		}
		if (flightTime > 0) {
			flightTimeStr += flightTime.ToString() + "s";
		}
		// A total of zero leaves every part empty, so the label shows "0" instead of nothing.
		if (flightTimeStr == string.Empty) {
			flightTimeStr = "0";
		}		
		
		long totalPoints = playerProfile.GetTotalPoints();
		// Rows follow the order of the increments, so inserting a row shifts every later row down
		// one slot.
		int entryIndex = 0;
		SetRecordEntry(entryIndex++, "Total points:", totalPoints.ToString());
		SetRecordEntry(entryIndex++, "Flight Time:", flightTimeStr);
		SetRecordEntry(entryIndex++, "Enerjules Collected:", playerProfile.PlayerEJGameCollected.ToString());
		SetRecordEntry(entryIndex++, "Enerjules Used:", playerProfile.PlayerEJUsed.ToString());
		SetRecordEntry(entryIndex++, "Kills:", playerProfile.TotalKills.ToString());
		SetRecordEntry(entryIndex++, "Deaths:", playerProfile.TotalDeaths.ToString());
		SetRecordEntry(entryIndex++, "Missions Flown:", playerProfile.MissionsFlown.ToString());
		SetRecordEntry(entryIndex++, "Missions Completed:", playerProfile.MissionsCompleted.ToString());
		SetRecordEntry(entryIndex++, "Missile Damage:", playerProfile.TotalMissileDamage.ToString());
		SetRecordEntry(entryIndex++, "Laser Damage:", playerProfile.TotalLaserDamage.ToString());
		SetRecordEntry(entryIndex++, "Dual Guns Damage:", playerProfile.TotalGunDamage.ToString());	
		SetRecordEntry(entryIndex++, "Shockwaves Used:", playerProfile.ShockwavesUsed.ToString());
		SetRecordEntry(entryIndex++, "Total Shockwave Kills:", playerProfile.ShockwaveKills.ToString());
		
		
	}
}
