/*
 * Fills one achievement row with the achievement's name, description and points, then picks one of
 * two fixed colour sets by whether it has been achieved. In the not-achieved set the background
 * and picture also get a fourth (alpha) component below 1, so they draw partly transparent.
 */
using UnityEngine;

public class NMenuAchievementBox : MonoBehaviour 
{
	public UISprite mBackground = null;
	public UISprite mSpritePic = null;
	public UILabel mLabelName = null;
	public UILabel mLabelDesc = null;
	public UILabel mLabelPoints = null;
	
	public void Setup(NAchievementsProfile.NAchievement achievement)
	{
		// Only text and colours change here; the sprite name of mSpritePic is left as set
		// elsewhere.
		mLabelName.text = achievement.mMenuName;
		mLabelDesc.text = achievement.mMenuDescription;
		mLabelPoints.text = achievement.mPoints.ToString();
		
		// If the achievement has been 'achieved'
		if(achievement.mAchieved)
		{
			mBackground.color = new Color(0xef / 255.0f, 0x74 / 255.0f, 0xf3 / 255.0f, 1.0f);
			mSpritePic.color = Color.white;
			mLabelName.color = new Color(0xf4 / 255.0f, 0xbf / 255.0f, 0xfd / 255.0f);
			mLabelDesc.color = new Color(0xe8 / 255.0f, 0x9e / 255.0f, 0xff / 255.0f);
			mLabelPoints.color = new Color(0xfc / 255.0f, 0xd3 / 255.0f, 0xff / 255.0f);
		}
		else
		{
			mBackground.color = new Color(0xd7 / 255.0f, 0x81 / 255.0f, 0x6b / 255.0f, 0x35 / 255.0f);
			mSpritePic.color = new Color(0x9b / 255.0f, 0x9b / 255.0f, 0x9b / 255.0f, 0x9b / 255.0f);
			mLabelName.color = new Color(0x9b / 255.0f, 0x9b / 255.0f, 0x9b / 255.0f);
			mLabelDesc.color = new Color(0x9b / 255.0f, 0x9b / 255.0f, 0x9b / 255.0f);
			mLabelPoints.color = new Color(0x9b / 255.0f, 0x9b / 255.0f, 0x9b / 255.0f);
		}
	}
}
