using UnityEngine;
using System;

// NPlayerProfileManager
//
// Owned by NAppProfile. Keeps the player profiles in MAX_PROFILE_SLOTS slots, each saved as one
// string under NPlayerProfile.KeyPlayerProfile + slot index (an empty string is a free slot), and
// the active slot under KeyActiveProfileSlot, all through NAppProfile's key-value methods. Only the
// active profile is held in memory; the profile select menu reads the other slots' names and dates
// from their saved tables.
public class NPlayerProfileManager
{
	public const int MAX_PROFILE_SLOTS = 3;
	public const string KeyActiveProfileSlot = "JAMActivePlayerProfile";

	private NPlayerProfile mActivePlayerProfile;
	private bool mClearActivePlayerProfileOnValidation;

	public NPlayerProfileManager()
	{
		mActivePlayerProfile = null;
		mClearActivePlayerProfileOnValidation = false;
	}

	// Validation: once the flag is set (NMenuProfileError, before going back to the main menu),
	// the first read outside gameplay drops the active profile, so the player must pick one again.
	public NPlayerProfile ActivePlayerProfile
	{
		get{
			if (mClearActivePlayerProfileOnValidation && GameDirector.GetInstance() == null)
			{
				mClearActivePlayerProfileOnValidation = false;
				SetActivePlayerProfile(null);
			}
			return mActivePlayerProfile;
		}
	}

	public bool ClearActivePlayerProfileOnValidation
	{
		get{ return mClearActivePlayerProfileOnValidation; }
		set{ mClearActivePlayerProfileOnValidation = value; }
	}

	#region load and save

	// Loads the profile of the last active slot, if that slot is still in use.
	public void Load()
	{
		mActivePlayerProfile = null;
		int slotIndex = NAppProfile.LoadKeyValueInt(KeyActiveProfileSlot, -1);
		if (IsSlotInUse(slotIndex))
		{
			mActivePlayerProfile = new NPlayerProfile(slotIndex);
			mActivePlayerProfile.LoadAll();
		}
	}

	public void Save()
	{
		if (mActivePlayerProfile != null)
		{
			mActivePlayerProfile.SaveAll();
		}
		NAppProfile.SaveKeyValueInt(KeyActiveProfileSlot, (mActivePlayerProfile != null) ? mActivePlayerProfile.SlotIndex : -1);
	}

	// Outside the editor nothing calls this; in the editor a first profile is made in slot 0 when
	// no slot is in use, so a stage can be played straight away.
	public void EditorCreateFirstProfile()
	{
		for (int i = 0; i < MAX_PROFILE_SLOTS; ++i)
		{
			if (IsSlotInUse(i))
			{
				return;
			}
		}
		SetActivePlayerProfile(CreatePlayerProfile(0));
	}

	#endregion

	#region profile select menu

	public void LaunchProfileSelectMenu()
	{
		NMenuManager.GetInstance().OpenMenu("NMenuProfileSelect", true);
	}

	// Called by NMenuProfileSelect when it opens: one slot row per slot, in slot order.
	public void CallbackToAddProfileSlots(NMenuProfileSelect menu)
	{
		for (int i = 0; i < MAX_PROFILE_SLOTS; ++i)
		{
			NProfileTable table = ReadSlot(i);
			string name = table.GetString(NPlayerProfile.KeyPlayerName, null);
			bool bInUse = (name != null);
			bool bCurrent = bInUse && mActivePlayerProfile != null && mActivePlayerProfile.SlotIndex == i;
			menu.AddProfileSlot(i, bInUse ? name : "Empty", bInUse ? FormatTimeStamp(table.GetString(NAppProfile.KeyTimeStamp, string.Empty)) : string.Empty, bInUse, bCurrent);
		}
	}

	// A free slot gets a new profile. A profile tied to another signed-in player is refused with
	// the menu's mismatch popup. The chosen profile becomes active and NAppProfile goes on with
	// what the player was doing.
	public void UserSeletsProfileSlot(int slotIndex, NMenuProfileSelect menu)
	{
		string userID = GetSignedInUserID();
		if (userID != null && IsSlotInUse(slotIndex))
		{
			string playerID = ReadSlot(slotIndex).GetString(NPlayerProfile.KeyPlayerID, string.Empty);
			if (playerID != string.Empty && playerID != userID)
			{
				menu.NotifyProfileNotMatchWithSocial();
				return;
			}
		}

		if (mActivePlayerProfile == null || mActivePlayerProfile.SlotIndex != slotIndex)
		{
			NPlayerProfile profile;
			if (IsSlotInUse(slotIndex))
			{
				profile = new NPlayerProfile(slotIndex);
				profile.LoadAll();
			}
			else
			{
				profile = CreatePlayerProfile(slotIndex);
			}
			SetActivePlayerProfile(profile);
		}

		// a profile chosen while signed in belongs to that player from now on.
		if (userID != null && mActivePlayerProfile.PlayerID == string.Empty)
		{
			mActivePlayerProfile.PlayerID = userID;
			mActivePlayerProfile.SaveAll();
		}

		NAppProfile.GetInstance().UserSelectsProfile();
	}

	// Erases the slot's saved profile; the active profile is dropped with it.
	public void UserDeletesProfileSlot(int slotIndex, NMenuProfileSelect menu)
	{
		if (mActivePlayerProfile != null && mActivePlayerProfile.SlotIndex == slotIndex)
		{
			DeleteActivePlayerProfile();
		}
		else
		{
			NAppProfile.SaveKeyValueString(NPlayerProfile.GetStorageKey(slotIndex), string.Empty);
		}
		menu.UpdateProfileSlot(slotIndex, "Empty", string.Empty, false, false);
	}

	#endregion

	// Erases the active profile's saved data and leaves no profile active.
	public void DeleteActivePlayerProfile()
	{
		if (mActivePlayerProfile != null)
		{
			NAppProfile.SaveKeyValueString(NPlayerProfile.GetStorageKey(mActivePlayerProfile.SlotIndex), string.Empty);
		}
		SetActivePlayerProfile(null);
	}

	// From NAppProfile once a player has signed in. An active profile not yet tied to a player is
	// tied to this one, and what it could not upload before is sent. An active profile of another
	// player is refused: in a stage the profile error popup asks to restart to the menu, in the
	// menus it is dropped at once and the title menu shown.
	public void NotifyPlayerAuthenticated(string userID)
	{
		if (mActivePlayerProfile == null || string.IsNullOrEmpty(userID))
		{
			return;
		}

		if (mActivePlayerProfile.PlayerID == string.Empty)
		{
			mActivePlayerProfile.PlayerID = userID;
			mActivePlayerProfile.SaveAll();
		}

		if (mActivePlayerProfile.PlayerID == userID)
		{
			mActivePlayerProfile.UploadPending();
		}
		else if (GameDirector.GetInstance() != null && GameDirector.GetInstance().NHUD != null)
		{
			GameDirector.GetInstance().NHUD.LaunchProfileErrorPopup();
		}
		else
		{
			SetActivePlayerProfile(null);
			if (NMenuManager.GetInstance() != null)
			{
				NMenuManager.GetInstance().OpenMenu("NMenuTitle", true);
			}
		}
	}

	#region helpers

	// A new profile in the slot, saved at once so the slot shows as used.
	private NPlayerProfile CreatePlayerProfile(int slotIndex)
	{
		NPlayerProfile profile = new NPlayerProfile(slotIndex);
		profile.LoadAll();
		string userID = GetSignedInUserID();
		if (userID != null)
		{
			profile.PlayerID = userID;
			string userName = NAppProfile.GetInstance().ActiveSocial.UserName;
			if (!string.IsNullOrEmpty(userName))
			{
				profile.PlayerName = userName;
			}
		}
		profile.SaveAll();
		return profile;
	}

	// Saves the profile being left, and remembers which slot is active.
	private void SetActivePlayerProfile(NPlayerProfile profile)
	{
		if (mActivePlayerProfile != null && profile != null && mActivePlayerProfile != profile)
		{
			mActivePlayerProfile.SaveAll();
		}
		mActivePlayerProfile = profile;
		NAppProfile.SaveKeyValueInt(KeyActiveProfileSlot, (profile != null) ? profile.SlotIndex : -1);
	}

	private static NProfileTable ReadSlot(int slotIndex)
	{
		NProfileTable table = new NProfileTable();
		table.Deserialize(NAppProfile.LoadKeyValueString(NPlayerProfile.GetStorageKey(slotIndex), string.Empty));
		return table;
	}

	// A slot is in use when its saved table reads back with a player name; a damaged one is free.
	private static bool IsSlotInUse(int slotIndex)
	{
		return slotIndex >= 0 && slotIndex < MAX_PROFILE_SLOTS && ReadSlot(slotIndex).GetString(NPlayerProfile.KeyPlayerName, null) != null;
	}

	// Null when no player is signed in.
	private static string GetSignedInUserID()
	{
		NAppProfile appProfile = NAppProfile.GetInstance();
		NSocial social = (appProfile != null) ? appProfile.ActiveSocial : null;
		if (social != null && social.UserAuthenticated && !string.IsNullOrEmpty(social.UserID))
		{
			return social.UserID;
		}
		return null;
	}

	// The profile's time stamp (NAppProfile.GetSecondsSinceEpoch, local time) as a date.
	private static string FormatTimeStamp(string timeStamp)
	{
		long seconds;
		if (!long.TryParse(timeStamp, out seconds))
		{
			return string.Empty;
		}
		return new DateTime(1970, 1, 1).AddSeconds(seconds).ToString("yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
	}

	#endregion
}
