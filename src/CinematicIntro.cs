/*
 * Plays a level-start intro in which two black bars slide apart and fade out while the level name
 * fades. ShowBlackBarsOnly activates the object with the bars in their starting positions.
 * PlayIntro resets the timers. The owner must then call Tick every frame. Tick starts the tweens
 * once, after half a second, and later deactivates the object and broadcasts "Intro Finished".
 */
using UnityEngine;

public class CinematicIntro : MonoBehaviour
{	
	public UITiledSprite mBarTop;
	public UITiledSprite mBarBottom;
	public UILabel mStageName;
	
	public float mBarFadeTime;
	public float mNameFadeTime;
	
	public float mBarTopStart;
	public float mBarBottomStart;
	
	float mRunningTime;
	bool mStartedAnimating;
	bool mIntroFinished;
	
	Color mTextStartColor;
	public bool IsIntroFinished { get { return mIntroFinished; } }
	// Use this for initialization
	void Awake ()
	{
		// Keeps the label's original color so the fade target later keeps that RGB and only drops
		// the alpha.
		mTextStartColor = mStageName.color;
	}
	
	public void ShowBlackBarsOnly()
	{
		// If there is no level data, the label keeps whatever text it already has.
		NLevelData basedata = GameDirector.GetInstance().LevelData;
		if (basedata != null)
		{
			mStageName.text = basedata.LevelName;
		}
		
		NGUITools.SetActive(gameObject,true);
		mBarTop.color = Color.black;
		mBarBottom.color = Color.black;
		
		Vector3 topPos = mBarTop.transform.localPosition;
		topPos.y = mBarTopStart;
		mBarTop.transform.localPosition = topPos;
		
		Vector3 bottomPos = mBarBottom.transform.localPosition;
		bottomPos.y = mBarBottomStart;
		mBarBottom.transform.localPosition = bottomPos;
	}
	
	public void PlayIntro()
	{
		// Must be called before Tick, because Tick returns at once while mIntroFinished is still
		// set from an earlier run.
		mRunningTime = 0.0f;
		mStartedAnimating = false;
		mIntroFinished = false;
		
		Color textColor = mStageName.color;
		textColor.a = 1.0f;
		mStageName.color = textColor;
	}
	
	public void Tick()
	{
		if (mIntroFinished == true)
			return;
		
		mRunningTime += Time.deltaTime;
		
		// The mStartedAnimating flag makes the tweens start only once, on the first frame at or
		// after half a second.
		if (mRunningTime >= 0.5f && mStartedAnimating == false)
		{
			mStartedAnimating = true;
			
			Vector3 topMovePos = mBarTop.transform.localPosition;
			// Each bar moves by its own scaled height: the top bar upward and the bottom bar
			// downward.
			topMovePos.y += mBarTop.cachedTransform.localScale.y * mBarTop.relativeSize.y;
			TweenPosition tween = TweenPosition.Begin(mBarTop.gameObject,mBarFadeTime, topMovePos);
			tween.method = UITweener.Method.EaseIn;
			
			TweenColor tweenCol = TweenColor.Begin(mBarTop.gameObject,mBarFadeTime,Color.clear);
			tweenCol.method = UITweener.Method.EaseIn;
			
			Vector3 bottomMovePos = mBarBottom.transform.localPosition;
			bottomMovePos.y -= mBarBottom.cachedTransform.localScale.y * mBarBottom.relativeSize.y;
			tween = TweenPosition.Begin(mBarBottom.gameObject,mBarFadeTime,bottomMovePos);
			tween.method = UITweener.Method.EaseIn;
			
			tweenCol = TweenColor.Begin(mBarBottom.gameObject,mBarFadeTime,Color.clear);
			tweenCol.method = UITweener.Method.EaseIn;
			
			Color fadeTextCol = mTextStartColor;
			fadeTextCol.a = 0.0f;
			tweenCol = TweenColor.Begin(mStageName.gameObject,mNameFadeTime,fadeTextCol);
			tweenCol.method = UITweener.Method.EaseIn;
		}
		else if (mRunningTime > 0.5f + mNameFadeTime)
		{
			IntroFinished();
		}
	}
	
	void IntroFinished()
	{
		mIntroFinished = true;
		Messenger.Broadcast("Intro Finished");
		NGUITools.SetActive(gameObject,false);
	}
}
