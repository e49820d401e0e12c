/*
 * Moves a filled sprite's fill amount toward a target at a fixed rate per second. AnimateTo sets
 * the target and rate and starts the stepping in Update; HardSet jumps straight to a value.
 */
using UnityEngine;

public class NFillSpriteAnimate : MonoBehaviour 
{
	public UIFilledSprite mFilledSprite;
	
	private float mTargetSliderValue;
	private float mSlideRate;
	private bool mAnimating;
	
	void Start () 
	{
	
	}
	
	void Update () 
	{
		if(mAnimating)
		{
			float curValue = mFilledSprite.fillAmount;
			
			//inc
			if(curValue < mTargetSliderValue)
			{
				// Example: fill 0.2, target 0.5 and rate 0.6 take 0.5 s. The step that would
				// overshoot is snapped to the target and ends the animation.
				curValue += mSlideRate * Time.deltaTime;
				
				if(curValue >= mTargetSliderValue)
				{
					curValue = mTargetSliderValue;
					mAnimating = false;
				}
				mFilledSprite.fillAmount = curValue;
			}
			//dec
			else if(curValue > mTargetSliderValue)
			{
				curValue -= mSlideRate * Time.deltaTime;
				
				if(curValue <= mTargetSliderValue)
				{
					curValue = mTargetSliderValue;
					mAnimating = false;
				}
				mFilledSprite.fillAmount = curValue;
			}
			else
			{
				mAnimating = false;
			}
		}
	}
	
	public void HardSet(float newValue)
	{
		// HardSet leaves mAnimating as it is. Because the target now equals the fill, the next
		// Update takes the equal branch and stops.
		mFilledSprite.fillAmount = newValue;
		mTargetSliderValue = newValue;
	}
	
	public void AnimateTo(float newValue, float slideRate)
	{
		mTargetSliderValue = newValue;
		mSlideRate = slideRate;
		
		if(mFilledSprite.fillAmount != mTargetSliderValue)
		{
			mAnimating = true;
		}
	}
}
