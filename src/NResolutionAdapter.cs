/*
 * Rescales one sprite for specific screen sizes. At Start it looks for an entry whose screen width
 * and height equal the current screen exactly, and copies that entry's sprite width and height
 * into the sprite's local scale. The first match wins; with no match or no sprite, the scale is
 * left alone.
 */
using UnityEngine;
using System.Collections.Generic;

public class NResolutionAdapter : MonoBehaviour
{
	[System.Serializable]
	public class NResolutionData
	{
		public float mScreenWidth;
		public float mScreenHeight;
		public float mSpriteWidth;
		public float mSpriteHeight;
	}

	public UISprite mSprite;

	// this needs to be set properly for all resolutions.
	public List<NResolutionData> mResolutionData = new List<NResolutionData>();

	public NResolutionAdapter()
	{
	}

	void Awake()
	{
	}

	void Start()
	{
		if (mSprite != null) {
			int screenWidth = Screen.width;
			int screenHeight = Screen.height;

			int count = mResolutionData.Count;
			for (int i=0; i < count; i++) {
				if (screenWidth == mResolutionData[i].mScreenWidth && screenHeight == mResolutionData[i].mScreenHeight) {
					Vector3 scale = mSprite.transform.localScale;
					scale.x = mResolutionData[i].mSpriteWidth;
					scale.y = mResolutionData[i].mSpriteHeight;
					mSprite.transform.localScale = scale;
					break;
				}
			}
		}
	}
}
