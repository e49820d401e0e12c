using UnityEngine;

/// <summary>
/// this is an FX that simply blinks the sprite on and off using a timer
/// </summary>
public class FXBlink : FXGeneral
{
	private tk2dSprite mSprite;
	protected float mFXTimer = 0;
	
	
	
	// Use this for initialization
    // provide a match to NPoolGameObj's methods
    // its required as NPool doesn't polymorph
    public override void Awake()
    {
        base.Awake();
		mSprite = GetComponent<tk2dSprite>();
    }
	
	
    public override void Spawn(uint inParentNID)
    {
        base.Spawn( inParentNID );
    }
	
	
	//-----------------------------------
    // toggle the sprite's visibility whenever the timer runs out
    public override bool Tick()
    {
		// Disabled effects skip the countdown but still return true.
		if( !mFXEnabled )
			return true;
		
		mFXTimer -= Time.deltaTime;
		
		if( mFXTimer <= 0)
        {
			bool visibility = !mSprite.renderer.enabled;
			mSprite.renderer.enabled = visibility;
			// Each toggle waits a fresh 4 to 15 seconds, so several blinking sprites do not switch
			// in step.
			mFXTimer = Random.Range(4.0f,15.0f);
		}
			
		return true;
    }
	
	
	
	
	//-----------------------------------
    // pick a new timer and a random starting visibility
    public override void ResetFX()
    {
		if( !mFXEnabled )
			return;
		
		mFXTimer = Random.Range(0.5f,5.0f);
		// Integer Random.Range excludes the max, so values 5 to 9 (half of 0 to 9) start visible.
		mSprite.renderer.enabled = (Random.Range(0, 10) >= 5)? true : false;
	}
	//END FXBlink
}
