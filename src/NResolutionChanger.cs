/*
 * Chooses an asset resolution from the screen height when the scene wakes. For low-resolution
 * screens it redirects the configured NGUI atlases and fonts to SD versions loaded from Resources.
 * Each list entry pairs a resource name with the referenced atlas or font whose replacement is
 * set, and entries with an empty name are skipped.
 */
using UnityEngine;
using System.Collections.Generic;

public class NResolutionChanger : MonoBehaviour 
{
	[System.Serializable]
	public class NAtlasInfo
	{
		public string mSDAtlasName;
		public GameObject mLoadedAtlas;
		public UIAtlas mReferencedAtlas;
	}

	[System.Serializable]
	public class NFontInfo
	{
		public string mSDFontName;
		public GameObject mLoadedFont;
		public UIFont mReferencedFont;
	}

	public List<NAtlasInfo> mAtlasInfos = new List<NAtlasInfo>();
	public List<NFontInfo> mFontInfos = new List<NFontInfo>();

	private bool mHDEnabled;
	private bool mUHDEnabled;
	private bool miPad;
	private float mPixelSize;

	public NResolutionChanger()
	{
	}

	void Awake() 
	{
		Debug.Log("Screen res is: width="+Screen.width+", height="+Screen.height);
		// Heights above 320 count as HD and heights of 1536 or more as UHD, giving pixel sizes of
		// 1, 0.5 and 0.25; for example, a height of 640 gives HD at 0.5. The iPad flag and pixel
		// size are only logged here.
		mHDEnabled = (Screen.height > 320);
		mUHDEnabled = (Screen.height >= 1536);
		miPad = (Screen.height%768 == 0);
		mPixelSize = 1f;
		if (mUHDEnabled) {
			mPixelSize = 0.25f;
		}
		else if (mHDEnabled) {
			mPixelSize = 0.5f;
		}

		if (!mHDEnabled && !mUHDEnabled) {
			SwitchAssets("Fonts/SD/");
		}

		Debug.Log("NResolution: HD="+mHDEnabled+", Pixel="+mPixelSize+", iPad="+miPad+" dpi="+Screen.dpi);
	}

	void Start () 
	{
	}

	void OnDestroy()
	{
		// In the editor, the replacements are pointed back at the HD folder when this object is
		// destroyed, so the shared atlas and font assets do not stay on SD after play.
		if (!mHDEnabled && !mUHDEnabled && Application.isEditor) {
			SwitchAssets("Fonts/HD/");
		}
	}

	void SwitchAssets(string path)
	{
		int atlasCount = mAtlasInfos.Count;
		for (int i=0; i < atlasCount; i++) {
			if (mAtlasInfos[i].mSDAtlasName != string.Empty) {
				mAtlasInfos[i].mLoadedAtlas = Resources.Load(path + mAtlasInfos[i].mSDAtlasName) as GameObject;
				mAtlasInfos[i].mReferencedAtlas.replacement = mAtlasInfos[i].mLoadedAtlas.GetComponent<UIAtlas>();
				Debug.Log("Switching to Atlas: path="+path+", name= "+mAtlasInfos[i].mSDAtlasName);
			}
		}

		int fontCount = mFontInfos.Count;
		for (int i=0; i < fontCount; i++) {
			if (mFontInfos[i].mSDFontName != string.Empty) {
				mFontInfos[i].mLoadedFont = Resources.Load(path + mFontInfos[i].mSDFontName) as GameObject;
				mFontInfos[i].mReferencedFont.replacement = mFontInfos[i].mLoadedFont.GetComponent<UIFont>();
				Debug.Log("Switching to Font: path="+path+", name= "+mFontInfos[i].mSDFontName);
			}
		}
	}

}
