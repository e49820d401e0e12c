using UnityEngine;

public class FXFadeInOut : FXGeneral
{
	private tk2dSprite mSprite;
	private bool mZeroToOne;
	
	protected float mFXTimer = 0; ///< how often should i check if its time to do something? pulled from range
	
	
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
		// A new easer is made on each spawn and Destroy drops it, so Tick and ResetFX rely on
		// Spawn having run.
		mFXEaser = new NEaser(NEaser.NEASE_TYPE.NEASE_OUT);
    }


    public override void Destroy()
    {
		mFXEaser = null;
        base.Destroy();								// remove references and return control back to NPool
    }

	
	//-----------------------------------
    // once the timer runs out, ease the sprite's alpha in or out
    public override bool Tick()
    {
		if( !mFXEnabled )
			return true;
		
		mFXTimer -= Time.deltaTime;
		
		if( mFXTimer <= 0)
        {
			// mFXStarted stops a finished easer from restarting, so only one fade runs per
			// ResetFX.
			if( !mFXEaser.IsActive() && !mFXStarted )
			{
                mFXEaser.Activate(Random.Range(2.0f, 5.0f), 0.0f, 1.0f);
                mFXStarted = true;
            }
			
			if( mFXEaser.IsActive() )
			{
				Color lColor = mSprite.color;
			
				// The easer always runs from 0 to 1, and a fade-out uses 1 minus its value.
				if( mZeroToOne )			
					lColor.a = mFXEaser.CalculateValue();
				else
					lColor.a = 1.0f - mFXEaser.CalculateValue();
			
			
				mSprite.color = lColor;
			}
		}
			
		return true;
    }
	
	
	
	
	//-----------------------------------
    // pick a new timer and a random starting alpha and fade direction
    public override void ResetFX()
    {
		if( !mFXEnabled )
			return;
		
		mFXTimer = Random.Range(0.5f,3.0f);
		mFXStarted = false;
		mFXEaser.Deactivate();
		
		mZeroToOne = true;
		
		Color lColor = mSprite.color;
		lColor.a = 0;
		// Values 0 to 5 (6 of 10) start opaque and fade out. The rest start transparent and fade
		// in.
		if( Random.Range(0,10) <= 5)
		{
			lColor.a = 1.0f;
			mZeroToOne = false;
		}
		
		mSprite.color = lColor;
	}
} // END FXFadeInOut
