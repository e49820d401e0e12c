/*
 * Stats screen hosting two child menus, the local record and the achievements list, plus
 * leaderboard and achievements buttons. When the social user is authenticated, the buttons open
 * the platform's own score and achievement screens; otherwise they swap between the two child
 * menus and retitle the header. It listens for SocialUserStatus only while open and re-lays out
 * its buttons whenever that fires. Opening and closing finish only when both the base menu and the
 * button panel animation are done.
 */
using UnityEngine;

public class NMenuStats : NMenu 
{
	public UILabel mRecordLabel;
	public GameObject mAchievementsButton;
	public GameObject mLeaderboardsButton;
	
	public UILabel mLeaderboardsLabel;
	public UILabel mAchievementsLabel;
	public Animation mButtonPanelAnimation;
	
	public GameObject mGooglePlayControllerGO1;
	public GameObject mGooglePlayControllerGO2;
	
	public override void NOpen()
	{
		base.NOpen();
		
		// Close achievements by default
		NMenu achievementsMenu = GetChildMenu("NMenuAchievements");
		// The child menu is used without a null check, so a child named NMenuAchievements must
		// exist.
		achievementsMenu.NClose();
		
		mRecordLabel.text = "J.A.M. Record";
		
		NSocial social = NAppProfile.GetInstance().ActiveSocial;
		if (social.UserAuthenticated) {
			// When signed out, this button opens the local record page instead, so it carries that
			// title.
			mLeaderboardsLabel.text = "Leaderboards";
		}
		else {
			mLeaderboardsLabel.text = "J.A.M. Record";
		}
		
		OpenChildMenu("NMenuRecord", false);
		
        PlayButtonPanelAnimation("NMenuRecordButtonPanelIn");
			
		RefreshFromAuthentication();
		
		NAppProfile.GetInstance().mFlurry.LogEvent("menuStats", false);
		
		// We will need to refresh if we become logged in
		Messenger.AddListener("SocialUserStatus", RefreshFromAuthentication);
	}
	
	public override void NClose()
	{
		// Removes the listener that NOpen added, before the base close runs. Each NOpen adds one
		// listener, so NOpen and NClose calls must stay paired.
		Messenger.RemoveListener("SocialUserStatus", RefreshFromAuthentication);
		
		base.NClose();
	}
	
	protected override bool IsReadyToFinishOpening()
	{
		// Both the base menu's own checks and the button panel animation must be finished.
		return base.IsReadyToFinishOpening() && !mButtonPanelAnimation.isPlaying;
	}
	
	protected override bool IsReadyToFinishClosing()
	{
		return base.IsReadyToFinishClosing() && !mButtonPanelAnimation.isPlaying;
	}
	
	protected override void InternalStartClosing()
	{
        PlayButtonPanelAnimation("NMenuRecordButtonPanelOut");
		
		base.InternalStartClosing();
	}

	public void OnLeaderboardsButton()
	{
		NMenuManager.GetInstance().PlayMenuButtonConfirm();
		
		NSocial social = NAppProfile.GetInstance().ActiveSocial;
		if (social.UserAuthenticated) {
			
			social.ShowScoresUI();
		}
		else {
			NMenu chileMenuToOpen = GetChildMenu("NMenuRecord");
			// Switches only when the record page is neither opening nor open, so repeated taps
			// change nothing.
			if (chileMenuToOpen != null && chileMenuToOpen.IsMenuOpening == false && chileMenuToOpen.IsMenuOpened == false) {
				CloseChildMenu("NMenuAchievements");
				OpenChildMenu(chileMenuToOpen.MenuName, false);
				mRecordLabel.text = "J.A.M. Record";
			}
		}	
	}
	
	public void OnAchievementsButton()
	{
		NMenuManager.GetInstance().PlayMenuButtonConfirm();
		
		NSocial social = NAppProfile.GetInstance().ActiveSocial;
		if (social.UserAuthenticated) {
			
			social.ShowAchievementsUI();
		}
		else {			
			NMenu chileMenuToOpen = GetChildMenu("NMenuAchievements");
			// Mirror of the leaderboards case: it closes the record page, opens achievements and
			// retitles the header.
			if (chileMenuToOpen != null && chileMenuToOpen.IsMenuOpening == false && chileMenuToOpen.IsMenuOpened == false) {
				CloseChildMenu("NMenuRecord");
				OpenChildMenu(chileMenuToOpen.MenuName, false);
				mRecordLabel.text = "Achievements";
			}
		}
	}
	
	/// <summary>
	/// Used for both the in and out animations of the button panel.
	/// </summary>
	private void PlayButtonPanelAnimation (string animName) {
		if (mButtonPanelAnimation.isPlaying) {
			// Cross fade if we're playing an animation to allow us to smoothly transition to the new animation
			mButtonPanelAnimation.CrossFade(animName);
		}
		else {
			mButtonPanelAnimation.Play(animName);
		}	
	}
	
	public void RefreshFromAuthentication()
	{
		NSocial social = NAppProfile.GetInstance().ActiveSocial;
		// When signed in, the controller objects show and the labels move to x -26 and 26. When
		// signed out, both labels return to x 0.
		if (social.UserAuthenticated) {
			NGUITools.SetActive(mGooglePlayControllerGO1, true);
			NGUITools.SetActive(mGooglePlayControllerGO2, true);
			
			mLeaderboardsLabel.transform.localPosition = new Vector3(-26f, 0f, -1f);
			mAchievementsLabel.transform.localPosition = new Vector3(26f, 0f, -1f);
		}
		else {
			NGUITools.SetActive(mGooglePlayControllerGO1, false);
			NGUITools.SetActive(mGooglePlayControllerGO2, false);
			
			mLeaderboardsLabel.transform.localPosition = new Vector3(0f, 0f, -1f);
			mAchievementsLabel.transform.localPosition = new Vector3(0f, 0f, -1f);
		}
	}
}
