/*
 * Animates an NGUI slider toward a target at a fixed rate per second, and can also tint the
 * foreground sprite by value. Every value change goes through SetSliderValue. To pick the tint, it
 * treats the integer part of the value as an index into mColorValues and the fraction as the blend
 * toward the next color.
 */
using UnityEngine;

public class NUISliderAnimate : MonoBehaviour {

	public UISlider  mSlider;
	public UIFilledSprite mForegroundSprite;
	public UISprite mBackgroundSprite;
	
	public bool mChangeColor;

    public Color[] mColorValues = new Color[]
	{
		Color.red,
		Color.yellow,
		Color.green
	};

	private int numColors;
	
	private float mTargetSliderValue;
	private float mSlideRate;
	private bool mAnimating;
	
	void Start () 
	{
		// Cached once here, so later changes to the length of mColorValues aren't seen by
		// SetSliderValue.
		numColors = mColorValues.Length;
	}
	
	void Update () 
	{
		if(mAnimating)
		{
			float curValue = mSlider.sliderValue;
			
			//inc
			if(curValue < mTargetSliderValue)
			{
				curValue += mSlideRate * Time.deltaTime;
				
				if(curValue >= mTargetSliderValue)
				{
					curValue = mTargetSliderValue;
					mAnimating = false;
				}
				SetSliderValue(curValue);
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
				SetSliderValue(curValue);
			}
			else
			{
				mAnimating = false;
			}
		}
	}
	
	public void HardSet(float newValue)
	{
		SetSliderValue(newValue);
		mTargetSliderValue = newValue;
	}
	
	public void AnimateTo(float newValue, float slideRate)
	{
		mTargetSliderValue = newValue;
		mSlideRate = slideRate;
		
		if(mSlider.sliderValue != mTargetSliderValue)
		{
			mAnimating = true;
		}
	}
	
	private void SetSliderValue(float val)
	{
		if(mChangeColor)
		{
			mSlider.sliderValue = val;
			
			// The color index comes from the raw value. With the default red, yellow and green:
			// 0.5 blends red and yellow halfway, 1.0 gives yellow, 2.0 gives green, negatives stay
			// red, and 3 or more gives green.
			int valleFloor = Mathf.FloorToInt(val);
			
			Color newColor = mColorValues[0];
			
			//should be zero element in list
			if(valleFloor < 0)
			{}
			//just take next color
			else if((valleFloor + 1) < numColors)
			{
				float remainder = val - (int)valleFloor;
				newColor = Color.Lerp(mColorValues[valleFloor], mColorValues[valleFloor + 1], remainder);
			}
			else if(valleFloor < numColors)
			{
				newColor = mColorValues[valleFloor];
			}
			//just take last color
			else
			{
				newColor = mColorValues[numColors - 1];
			}
			
			mForegroundSprite.color = newColor;
		}
		else
		{
		    mSlider.sliderValue = val;
		}
	}
}
