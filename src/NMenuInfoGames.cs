/*
 * Runs the games info panel menu: opening plays the record-panel in-animation, turns the button
 * yellow and logs an event through the app profile's mFlurry, and closing plays the out-animation
 * and restores the colour. Each transition completes only after the animation has stopped.
 */
using UnityEngine;

public class NMenuInfoGames : NMenu
{	
	public UISprite mMenuButtonBG;
		
    public override void NOpen ()
    {
        base.NOpen();
	
		PlayAnimation("NMenuRecordPanelIn");
		
		mMenuButtonBG.color = Color.yellow;
		
		NAppProfile.GetInstance().mFlurry.LogEvent("menuInfoGames", false);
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
		PlayAnimation("NMenuRecordPanelOut");
		
		mMenuButtonBG.color = new Color32(141, 165, 255, 245);		

        base.InternalStartClosing();
    }	
}
