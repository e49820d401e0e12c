/*
 * Builds an in-memory table of English display strings keyed by short identifiers, and serves
 * lookups from it. LoadText fills a fresh dictionary with tips, stage and item descriptions, store
 * messages and profile prompts. It picks one of two out-of-money messages from the demo flag and
 * the platform's store setting, so NPlatform must be able to answer StoreEnabled by then. GetText
 * works only after LoadText has run, because the map starts out null. Several store strings are
 * fragments with leading line breaks or trailing spaces, which callers join with numbers or item
 * names.
 */
using UnityEngine;
using System.Collections.Generic;

public class NLocalize
{
	/// <summary>
	/// Null until LoadText runs. Each LoadText call replaces it with a new dictionary, so entries
	/// from an earlier load are dropped rather than duplicated.
	/// </summary>
	public Dictionary<string, string> mTextMap = null;

	public NLocalize()
	{
	}

	public void LoadText()
	{
		// A new map on every call keeps Add from throwing on keys left from an earlier load.
		// Within one call every key must still be unique, or Add throws.
		mTextMap = new Dictionary<string, string>();

		// Post-increment numbers the tips from one: the first Add uses key tip1 and leaves the
		// counter at 2, so the eleven lines below yield tip1 through tip11. Inserting a tip
		// renumbers every tip after it.
		int tipIndex = 1;
		mTextMap.Add("tip"+tipIndex++, "Tip: Upgrade your weapons in the Hangar.");
		mTextMap.Add("tip"+tipIndex++, "Tip: Lasers can cut through enemy armor.");
		mTextMap.Add("tip"+tipIndex++, "Tip: Grabbing Enerjules gets easier and safer with the Attractor module.");
		mTextMap.Add("tip"+tipIndex++, "Tip: A well-timed Shockwave can help get past a difficult spot.");
		mTextMap.Add("tip"+tipIndex++, "Tip: The Energy Shield absorbs damage and doesn't reset your active weapon.");
		mTextMap.Add("tip"+tipIndex++, "Tip: Armored enemies usually have weak spots underneath their body.");
		mTextMap.Add("tip"+tipIndex++, "Tip: The fully upgraded Laser is a beautiful weapon of destruction.");
		mTextMap.Add("tip"+tipIndex++, "Tip: Play on higher difficulties for a challenging but more rewarding experience.");
		mTextMap.Add("tip"+tipIndex++, "Tip: To defeat Chegg you must destroy all 3 arms and all the shell pieces.");
		mTextMap.Add("tip"+tipIndex++, "Tip: Having trouble with Chegg? Try moving around to lure it's arms out.");
		mTextMap.Add("tip"+tipIndex++, "Tip: Gold Stars are awarded for 100% kills.");

		mTextMap.Add("stage1Desc", "Neuropol is under attack by an unknown alien menace. Our defenses are barely holding. Seek out and destroy all enemies.\n\nWatch out for Medivacs evacuating citizens from hot zones.");

		mTextMap.Add("stage2Desc", "The TAR Corporation reports that the alien invaders have begun to attack their operations out in the desert.\n\nDefend the sands while they get their Enerjule transports home.\n\n");

		mTextMap.Add("stage3Desc", "Golgotha, the old abandoned capitol, seems to be a breeding place for the alien invaders. Clear them out before they get stronger.\n\nWarning: Heavily armored enemies sighted.");

		mTextMap.Add("stage4Desc", "The Wastelands are known for high levels of toxic gas, active volcanos, and unstable weather.\n\nIntel indicates a highly intelligent creature might be lurking in the murky depths of the Wasteland. Beware of it's poisonous gas attack.");
		mTextMap.Add("stage5Desc", "The City of Endless Night was once home to an ancient civilization that has long since vanished. It is now the last refuge of the invading force.\n\nBe warned that meteor showers are a frequent occurence.");
		mTextMap.Add("stage6Desc", "Take the fight into the lair of the beast. Survive as long as you can while unleashing vengeance.");

		mTextMap.Add("shieldDesc", "Auto-recharging Energy Shield that absorbs damage. Upgrades increase recharge speed.");
		mTextMap.Add("attractorDesc", "Attracts Enerjules in range. Upgrades increase range.");
		mTextMap.Add("shockwaveDesc", "Obliterates everything in view except bosses.");

		mTextMap.Add("mercDesc", "The most advanced tactical fighter aircraft with plug-and-play Weapon Systems and Modules.");
		mTextMap.Add("laserDesc", "The Laser slices through all armor in a very short amount of time. Equipped through pickup.\nUpgrade to increase damage and duration.");
		mTextMap.Add("gunDesc", "Dual Guns come standard on the Merc-450. They will clear a path in front of the vehicle.\nUpgrade to increase damage.");
		mTextMap.Add("missileDesc", "These deadly homing missiles will seek the closest target. Equipped through pickup.\nUpgrade to increase damage.");
		mTextMap.Add("heliDesc", "This beautiful killing machine is fitted with better armor and the ability to equip some of the deadliest weapons of destruction.");
		mTextMap.Add("minigunDesc", "The classic Minigun shreds through enemies of all sizes and shapes.\nUpgrade to increase damage.");
		mTextMap.Add("rocketDesc", "These rapid-fire Smart Rockets will home in targets in very short range. Equipped through pickup.\nUpgrade to increase damage.");
		mTextMap.Add("flamethrowerDesc", "The FlameThrower will turn all enemies into smoking cinders. Equipped through pickup.\nUpgrade to increase damage.");

		// The nomoney text mentions buying from the store only when the build is not a demo and
		// the platform has its store enabled; otherwise it only suggests playing more. The choice
		// is fixed at load time.
		if (NAppProfile.DEMO_MODE || !NPlatform.GetInstance().StoreEnabled) {
			mTextMap.Add("nomoney", "Not enough Enerjules.\nKeep playing to collect more.\n\nTip: The higher difficulties and later stages offer lot more Enerjules.");
		}
		else {
			mTextMap.Add("nomoney", "Not enough Enerjules.\nYou can keep playing to collect more, or buy an Enerjules pack from the Store.");
		}

		// Ends in an open phrase, so the caller appends the unlock price after it.
		mTextMap.Add("stageLocked", "This stage is locked until previous stages have been completed.\n\nYou can unlock it early by trading in ");
		mTextMap.Add("stageDemoLocked", "This stage is only available in the full version.");

		mTextMap.Add("storeDesc", "Welcome to the J.A.M. Store\n\nBuy a pack of Enerjules here and trade them in for game items and upgrades.\n\nYour purchases help us to add more stages, vehicles, and items.");
		mTextMap.Add("storeUnavailable", "The J.A.M. Store is not available at this time.  Sorry for the inconvenience.  Please try again later.");
		mTextMap.Add("unknownProduct", "\n\nUnable to complete purchase. Please email contact@rentenor.com for further assistance.");
		mTextMap.Add("purchaseFailed", "\n\nPurchase failed.  Please try again.");
		mTextMap.Add("purchaseCancelled", "\n\nPurchase cancelled.  You may continue to browse the J.A.M. Store or enjoy the game.");
		// purchaseSuccessful and thankyou are meant to wrap an amount: the success text, then the
		// number, then the thanks, which starts with a space.
		mTextMap.Add("purchaseSuccessful", "\n\nSuccessfully purchased ");
		mTextMap.Add("thankyou", " Enerjules. Thank you and enjoy!");
		mTextMap.Add("validatingPurchase", "\n\nValidating purchase.");
		mTextMap.Add("requestProducts", "Connecting to the J.A.M. Store...");
		mTextMap.Add("contactingStore", "Contacting store to purchase ");

		mTextMap.Add("profileDelete", "Are you sure you want to delete this profile? You will lose your progress including all collected and purchased Enerjules.");
		mTextMap.Add("profileMisMatch", "This profile is associated with another Game Center account. You may choose another profile or delete this one.");
	}

	/// <summary>
	/// Returns an empty string rather than null for an unknown key, so callers can concatenate the
	/// result without a check; a missing entry therefore shows as blank text. Calling this before
	/// LoadText throws, because the map is still null.
	/// </summary>
	public string GetText(string key)
	{
		if (mTextMap.ContainsKey(key))
		{
			return mTextMap[key];
		}

		return string.Empty;
	}
}
