/*
 * Stage details panel. It is shown by activating its object and playing an intro animation. It is
 * hidden by playing an outro whose end event triggers deactivation, and that deactivation waits
 * until the end of the frame before switching the object off.
 */
using UnityEngine;
using System.Collections;

public class NMenuStageInfo : MonoBehaviour 
{
	public NStageProfile.NStageIndex mStageIndex;
	
	public GameObject mDifficultyGO;
	public UILabel mLabelDifficulty;
	public GameObject mStatusPanelGO;
	public UILabel mLabelStatus;
	public UILabel mLabelEnerjules;
	public UILabel mLabelScore;
	public UILabel mLabelMultiplier;
	public UILabel mLabelKills;
	public UILabel mDescription;
	
	public UISprite mRatingAward;
	
	public GameObject mLaunchButtonGO;
	public UIButton mUnlockButton;
	public UILabel mUnlockButtonEJLabel;
	public UILabel mUnlockButtonLabel;
	public UISprite mEJIcon;
	
	public UISprite[] 	mSpriteAwards = new UISprite[3];

	public void ActivateMenu()
	{
		NGUITools.SetActive(gameObject, true);
		animation.Play("NMenuStageInfoIn");
	}
	
	public void DeactiveMenu()
	{
		animation.Play("NMenuStageInfoOut");
	}
	
	// Called by animation
	public void OnAnimationEnd()
	{
		// The object is switched off from a coroutine rather than directly inside the animation
		// event callback.
		StartCoroutine(DisableStage());
	}
	
	private IEnumerator DisableStage()
	{
		yield return new WaitForEndOfFrame();
		NGUITools.SetActive(gameObject, false);
	}
}
