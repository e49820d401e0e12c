using UnityEngine;

/// <summary>
/// Explosion Visual Effect
/// </summary>
public class FXExplosion : FXGeneral
{
	private tk2dAnimatedSprite mAttackAnim;

	//these are just defaults
	private Vector3 mOriginalSpriteScale = new Vector3(3.0f, 3.0f, 3.0f);
	
	public string mAnimationClip = "ExplosionSmall";
	public bool mPlaySound = false;
	
	
	//movement
	public bool mEnableMovement = false;
	public Vector3 mMovementDirection = new Vector3(0, 0, 0);
	public float mMovementSpeed = 0;
	
	
	
	
	/// <summary>
	/// initialize cached values here
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		mAttackAnim = GetComponent<tk2dAnimatedSprite>();
		// The authored scale is cached once so each Spawn scales from it. For example, a scale of
		// 3 spawned at 2 gives 6 every time rather than compounding across reuses.
		mOriginalSpriteScale = mAttackAnim.scale;
		
	}
	
	
	
	
	
	//-----------------------------------
	// Setup our explosion guy
	public virtual void Spawn(uint inParentNID, Vector3 inPos, float inScale )
	{
		base.Spawn( inParentNID );
		
		// Depth is always forced to the explosion layer, whatever z the caller passes.
		inPos.z = GameDirector.EXPLOSION_Z;
		transform.position = inPos;
		mAttackAnim.scale = new Vector3(mOriginalSpriteScale.x * inScale,mOriginalSpriteScale.y * inScale,mOriginalSpriteScale.z * inScale);
		// A random 0 to 180 degree spin about the view axis keeps repeated explosions from looking
		// identical.
		transform.rotation = Quaternion.AngleAxis(Random.Range(0.0f,180.0f), Vector3.forward);

		// Start playing attack animation
		if (mAttackAnim != null)
		{
			mAttackAnim.Play(mAnimationClip);
			// When the clip finishes, the callback hands the object back to the pool, so
			// explosions need no timer.
			mAttackAnim.animationCompleteDelegate = AnimCompleteDelegate;
		}
		
		//play back a sound
		if( mPlaySound)
		{
			AudioManager lAudioManager = GameDirector.GetInstance().NAudioManager;
			lAudioManager.PlaySoundEffect(lAudioManager.mSoundMissileExplosion, 0.3f);
		}
	}
	
	
	
	
	//-----------------------------------
	// move the explosion if movement is enabled
	public override bool Tick()
	{
		if( mEnableMovement  )
		{
			Vector3 lPos = transform.position;
			// The direction is not normalized, so its length multiplies mMovementSpeed (units per
			// second).
			lPos += mMovementDirection * mMovementSpeed * Time.deltaTime;
			
			transform.position = lPos;
		}
		
		
		//call the base
		return base.Tick();
	}
	
	
	
	
	/// <summary>
	/// deactivate the animation callback so it won't return when spawned again
	/// </summary>
	public override void Destroy()
	{
		//kill the animation
		if(mAttackAnim != null && mAttackAnim.Playing)
		{
			mAttackAnim.Stop();
		}
		
		//clean up
		if( mAttackAnim != null)
			mAttackAnim.animationCompleteDelegate = null;
		
		//call the base
		base.Destroy();
	}
	
	
	
	
	
	//-----------------------------------
	// callback for tk2dSprite, it will return itself back to the pool
	private void AnimCompleteDelegate(tk2dAnimatedSprite sprite, int clipID)
	{
		SetDestroySelf();
		
	}
	
} // END FXExplosion
