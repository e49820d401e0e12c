/*
 * Runs the credits panel menu: opening plays its in-animation and turns the button background
 * yellow, and closing plays the out-animation and restores the button colour. Each transition
 * completes only once the base readiness holds and no animation is still playing.
 */
using UnityEngine;

public class NMenuInfoCredits : NMenu
{
	public UISprite mMenuButtonBG;
	
	public override void NOpen ()
    {		
		base.NOpen();
	
		PlayAnimation("NMenuAchievementsPanelIn");
		
		mMenuButtonBG.color = Color.yellow;		
	}
	
	protected override bool IsReadyToFinishOpening()
    {
        if(!base.IsReadyToFinishOpening()) return false;
        if(null != animation && animation.isPlaying) return false;
        return true;
    }

    protected override bool IsReadyToFinishClosing()
    {
        if(!base.IsReadyToFinishClosing()) return false;       
        if(null != animation && animation.isPlaying) return false;
        return true;
    }

    protected override void InternalStartClosing()
    {        
		PlayAnimation("NMenuAchievementsPanelOut");
		
		mMenuButtonBG.color = new Color32(141, 165, 255, 245);		

        base.InternalStartClosing();
    }		
}
