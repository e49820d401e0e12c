/*
 * Holds the inspector-wired parts of one stage tile, including three award sprite slots.
 */
using UnityEngine;

public class NMenuStageBox : MonoBehaviour 
{
	public NStageProfile.NStageIndex mStageIndex;
	
	public UISprite mBoxBG;
	public UILabel	mLabel;
	public UISprite mStagePic;
	public UISprite[] mSpriteAwards = new UISprite[3];
}
