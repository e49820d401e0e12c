/*
 * Opens the store from the play menu and checks both purchase outcomes. When GoogleIAB.StandInPays
 * is false, the purchase ends in the failure text and leaves the enerjules, store totals and ads
 * unchanged. When it is true, the pack's enerjules are credited and ads turn off. OpenStore and
 * Buy each wait two frames after their click, so the menus are open before the test reads them.
 */
using System.Linq;
using Xunit;

public class StoreTests : MenuSceneTest
{
	NMenuStore mStore;

	NMenuShopItem[] OpenStore()
	{
		mStore = BuildStore();
		StartMenus();
		mPlay.OnStoreButton();
		Frames(2);
		// Only rows that are in use and active are kept, so rows[i] is the i-th product on screen
		// and no unused pooled row is counted.
		return mStore.mShopItems.Where(i => i.mInUse && i.gameObject.activeSelf).ToArray();
	}

	NMenuPurchase Buy(NMenuShopItem item)
	{
		Click(item.mBuyButton);
		Frames(2);
		return (NMenuPurchase)mStore.GetChildMenu("NMenuPurchase");
	}

	static string Text(string key) { return NAppProfile.GetInstance().Localize.GetText(key); }

	[Fact]
	public void StoreListsTheProductsAndAnUnpaidPurchaseFails()
	{
		Player.AddEJUnused(500);
		NMenuShopItem[] rows = OpenStore();
		Assert.True(mStore.IsMenuOpened);
		Assert.Equal("com.rentenor.jamdemo.ejpack2", rows[1].mProductID);
		Assert.Equal(Text("storeDesc"), mStore.mLabelDescription.text);

		NMenuPurchase wait = Buy(rows[0]);
		Assert.True(wait.IsMenuOpened);
		Assert.Equal(Text("contactingStore") + "ejpack1." + Text("purchaseFailed"), wait.mDescription.text);
		Assert.True(wait.mCloseButton.gameObject.activeSelf);
		Assert.False(wait.mAnimatedSprite.gameObject.activeSelf);
		Assert.Equal(500, Player.PlayerEJUnused);
		Assert.Equal(0, NAppProfile.GetInstance().StoreBoughtEnerjules);
		Assert.True(NAppProfile.GetInstance().AllowedToShowAds);

		Click(wait.mCloseButton);
		Frames(2);
		Assert.True(wait.IsMenuClosed);
	}

	[Fact]
	public void APaidPurchaseCreditsThePacksEnerjulesAndTurnsAdsOff()
	{
		Player.AddEJUnused(500);
		NMenuShopItem[] rows = OpenStore();
		NMenuPurchase wait;
		// The flag is set only around Buy and reset in finally, so a failing click cannot leave it
		// on for later tests.
		GoogleIAB.StandInPays = true;
		try
		{
			wait = Buy(rows[1]);
		}
		finally
		{
			GoogleIAB.StandInPays = false;
		}

		NAppProfile app = NAppProfile.GetInstance();
		// 500 seeded before the purchase plus the 500000 that this pack credits gives 500500.
		Assert.Equal(500500, Player.PlayerEJUnused);
		Assert.Equal(500000, app.StoreBoughtEnerjules);
		Assert.False(app.AllowedToShowAds);
		Assert.False(app.mAdsManager.gameObject.activeSelf);
		Assert.EndsWith(Text("purchaseSuccessful") + "500000" + Text("thankyou"), wait.mDescription.text);
		Assert.Equal("500500", mPlay.mLabelEnerjules.text);

		// the credited profile is saved at once
		NPlayerProfile saved = new NPlayerProfile(Player.SlotIndex);
		saved.LoadAll();
		Assert.Equal(500500, saved.PlayerEJUnused);
	}
}
