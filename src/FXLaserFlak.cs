using UnityEngine;

/// <summary>
/// Laser Flak visual Effect
/// </summary>
public class FXLaserFlak : FXGeneral
{
	private tk2dAnimatedSprite mAttackAnim;

	//these are just defaults
	private Vector3 mOriginalSpriteScale = new Vector3(5.0f, 1.0f, 1.0f);
	
	//We don't use the actual tranform of this game object so store a ref to our laser sprite
	// for transformation
	private tk2dSprite mLaserSprite;
	
	
	/// <summary>
	/// initialize cached values here
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		mAttackAnim = GetComponent<tk2dAnimatedSprite>();
		// The authored scale is cached so each Spawn multiplies the original rather than the last
		// spawn's size.
		mOriginalSpriteScale = mAttackAnim.scale;
		
		//we need to find our sprite so we can transform it as well
		tk2dSprite[] lSprites = GetComponentsInChildren<tk2dSprite>();
		int lSpriteCount = lSprites.Length;
		for(int dex=0; dex < lSpriteCount; dex++)
		{
			if(lSprites[dex].CompareTag("FXLaser") )
			{
				mLaserSprite = lSprites[dex];
				break;
			}
		}
		
		if( mLaserSprite == null )
			Debug.LogWarning("No laser sprite found!");
		
	}
	
	
	//-----------------------------------
	// Setup our explosion guy
	public virtual void Spawn(uint inParentNID, Vector3 inPos, float inScale )
	{
		base.Spawn( inParentNID );
		
		transform.position = inPos;
		mAttackAnim.scale = new Vector3(mOriginalSpriteScale.x * inScale, mOriginalSpriteScale.y * inScale, mOriginalSpriteScale.z * inScale);

		// Start playing attack animation
		if (mAttackAnim != null)
		{
			mAttackAnim.Play("FlakExplosion");
			mAttackAnim.animationCompleteDelegate = AnimCompleteDelegate;
		}
		
		
		//position the laser sprite so it transforms from the center and gets bigger from there
		mLaserSprite.transform.position = transform.position;
		
		// The angle is shifted by 135 degrees, which keeps the beam within 45 degrees of 180. For
		// example, 30 becomes 165 and -10 becomes -145.
		float lRotation = Random.Range(-45.0f, 45.0f);
		if(lRotation > 0)
			lRotation += 135;
		else
			lRotation -= 135;
		mLaserSprite.transform.rotation = Quaternion.Euler(0, 0, lRotation);
	}
	
	
	
	
	/// <summary>
	/// stop the animation before returning to the pool
	/// </summary>
	public override void Destroy()
	{
		//kill the animation
		if(mAttackAnim != null && mAttackAnim.Playing)
		{
			mAttackAnim.Stop();
		}
		
		//call the base
		base.Destroy();
	}
	
	
	
	
	
	//-----------------------------------
	// callback for tk2dSprite, it will return itself back to the pool
	private void AnimCompleteDelegate(tk2dAnimatedSprite sprite, int clipID)
	{
		SetDestroySelf();
		
	}
	
} // END FXLaserFlak
