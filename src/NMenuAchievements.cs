/*
 * Achievements panel. On opening it makes sure there is one box per achievement in the active
 * player's profile, fills the boxes, plays its slide-in animation and highlights its menu button.
 * Closing plays the slide-out animation and restores the button colour. Opening and closing count
 * as finished only when the base menu agrees and the panel's animation has stopped.
 */
using System.Collections.Generic;
using UnityEngine;

public class NMenuAchievements : NMenu 
{
	public UISprite 	mMenuButtonBG;
	public UIDraggablePanel	mDragPanel;
	public UIGrid 		mGrid;
	public List<NMenuAchievementBox> mAchievementBoxes = new List<NMenuAchievementBox>();
	
	public override void NOpen()
	{
		base.NOpen();
		RefreshFromProfile();
		
		PlayAnimation("NMenuAchievementsPanelIn");
		mMenuButtonBG.color = Color.yellow;
		
		NAppProfile.GetInstance().mFlurry.LogEvent("menuAchievements", false);
	}
	
	protected override bool IsReadyToFinishOpening()
	{
		if (base.IsReadyToFinishOpening()) {
			// The base check runs first; the animation is only consulted once it passes.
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
		PlayAnimation("NMenuAchievementsPanelOut");
		// The same light cyan with slight transparency that NMenuRecord uses as its normal button
		// colour.
		mMenuButtonBG.color = new Color(141f/255f, 245f/255f, 1f, 245f/255f);
	
		base.InternalStartClosing();
	}
	
	public void RefreshFromProfile()
	{
		NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
		
		NAchievementsProfile achievementsProfile = playerProfile.AchievementsProfile;
		
		// Make sure if we have enough boxes to represent the achievements
		int neededBoxes = achievementsProfile.NumberOfAchievements - mAchievementBoxes.Count;
		// This method only ever adds boxes. With 5 achievements and 3 boxes, 2 are created. With
		// fewer achievements than boxes, the extra boxes are left showing whatever they held
		// before.
		if (neededBoxes > 0) {
			for (int i = 0; i < neededBoxes; i++) {
				// Each new instance is parented under the grid and linked to the drag panel so it
				// scrolls with it. It is then reset to the local origin at depth -2, with identity
				// rotation and unit scale.
				GameObject achievementsBoxPrefab = Resources.Load("Prefab/NMenu/Stats/PFAchievementsBox") as GameObject;
				NMenuAchievementBox achievementBox = ((GameObject) Instantiate(achievementsBoxPrefab)).GetComponent<NMenuAchievementBox>();
				
				mAchievementBoxes.Add(achievementBox);
				
				achievementBox.transform.parent = mGrid.transform;
				achievementBox.GetComponent<UIDragPanelContents>().draggablePanel = mDragPanel;
				achievementBox.transform.localPosition = new Vector3(0f, 0f, -2f);
				achievementBox.transform.localRotation = Quaternion.identity;
				achievementBox.transform.localScale = Vector3.one;
			}	
		}
		
		int index = 0;
		// Boxes are filled in the profile's enumeration order. This relies on the enumeration
		// yielding no more entries than NumberOfAchievements, because the list is only guaranteed
		// to hold that many boxes.
		foreach (KeyValuePair<string, NAchievementsProfile.NAchievement> pair in achievementsProfile) {
			NMenuAchievementBox box = mAchievementBoxes[index];
			index++;
			
			NAchievementsProfile.NAchievement achievementProfile = pair.Value;
			
			box.Setup(achievementProfile);
		}
		
		// One re-layout after every box is set, so newly added boxes leave the shared origin and
		// take their grid positions.
		mGrid.Reposition();
	}
}
