/*
 * Drives a worm boss as a state machine held in mActionState. Spawn builds sound sources, layers
 * and blend modes for the animation components, speeds per AI level and a fireball pool, then
 * starts the birth state and broadcasts a scroll stop that Destroy reverses. Each Tick lets the
 * current state wait for its clip to end and return to idle, count down to the next attack, step
 * toward mMoveToPosition, or sink after death. DoNewNextAttack picks a move or an attack from the
 * player's height and horizontal offset, and the attack methods return early while dead.
 */
using UnityEngine;
using System;

public class WormBoss : AIBossController
{
	// Animations
	private const string mRootAnimBirth 					= "Worm_Birth";
	
	private const string mSecondAnimFireballMiddle			= "fireball";
	private const string mSecondAnimBirth					= "birth";
	private const string mSecondAnimIdle					= "idle";
	private const string mSecondAnimScream					= "scream";
	private const string mSecondAnimLunge					= "lunge";
	private const string mSecondAnimWhip					= "whip";
	private const string mSecondAnimDeath					= "death";
	
	private const string mAnimFireballHigh					= "Worm_Mesh_Fireball_High";
	private const string mAnimDeath							= "Worm_Mesh_Death";
	private const string mAnimScream						= "Worm_Scream";
	private const string mAnimLunge							= "Worm_Mesh_Lunge";
	private const string mAnimWhip							= "Worm_Mesh_Whip";
	private const string mAnimFireballLow					= "Worm_Mesh_Spine3_Down";
	private const string mAnimWormMoveToHigh				= "Worm_MoveToHigh";
		
	// Attacks Actions
	private enum ACTION_STATE
	{
		ACTION_BIRTH	= 0,
		ACTION_IDLE,
		ACTION_WHIP,
		ACTION_FIREBALL,
		ACTION_DEATH,
		ACTION_SCREAM,
		ACTION_LUNGE,
		ACTION_MOVING
	}
		
	/// <summary>
	/// Both claw arrays must hold at least this many entries, because Spawn and
	/// NotifyDamageableTargetKilled index all of them.
	/// </summary>
	private const int NUM_CLAWS	= 6;
	
	private AudioSource		mSoundBirth;
	private AudioSource		mSoundDeath;
	private AudioSource		mSoundAttackWhip;
	private AudioSource		mSoundScream;
	
	private ACTION_STATE	mActionState;
	
	public Animation		mRootAnimation;			// The animation we play from source file
	public Animation		mSecondRootAnimation;	
	public Animation		mMeshAnimation;
	public Animation		mSpine3Animation;
	
	public float		mAttackRate;			// The interval we pick a new attack pattern
	/// <summary>
	/// Seconds left in the idle state before DoNewNextAttack runs; it is only counted down while
	/// idle.
	/// </summary>
	private float		mAttackCountdown;
	public float		mFireballSpawnTimer;
	/// <summary>
	/// Delay from the start of a fireball attack to its single spawn; zero means this attack has
	/// already spawned.
	/// </summary>
	private float		mFireballSpawnCountdown;
	
	public Transform	mFireballSpawnTransform;	// The latch point used to spawn fireball
	public float		mFireballSpeed;
	public int			mFireballDamage;
	public float		mFireballLifetime;
	
	public GameObject[]			mNormalClaws		= new GameObject[NUM_CLAWS];
	public GameObject[]			mDamagedClaws		= new GameObject[NUM_CLAWS];
	
	private string			mFireballPrefab		= "Prefab/Weapons/PFWormFireball";
	
	/// <summary>
	/// Target of the MOVING state, filled by MoveToPlayer or MoveToRightSide.
	/// </summary>
	private Vector3			mMoveToPosition;
	public float			mHeightMoveSpeed;
	/// <summary>
	/// Units per second for MOVING and, halved, for the sink after death; set from mHeightMoveSpeed
	/// by AI level in Spawn.
	/// </summary>
	private float			mActualHeightMoveSpeed;
	
	public float			mMoveTimer;
	/// <summary>
	/// Cooldown before DoNewNextAttack may start another move; Tick lowers it to zero and no
	/// further.
	/// </summary>
	private float			mMoveCountdown;
	
	public override void Spawn(uint inParentID, int inWaveID, Vector3 inPos, float inLifeTime, int inAILevel, int inOverrideAIM, float moveSpeedScale)
	{
		base.Spawn(inParentID, inWaveID, inPos, inLifeTime, inAILevel, inOverrideAIM, moveSpeedScale);

		AudioManager audioManager	= GameDirector.GetInstance().NAudioManager;
		mSoundBirth					= AddSoundSource(audioManager, mSoundBirth, audioManager.GetAudioClip("wormBirth"));
		mSoundDeath					= AddSoundSource(audioManager, mSoundDeath, audioManager.GetAudioClip("wormDeath"));
		mSoundAttackWhip			= AddSoundSource(audioManager, mSoundAttackWhip, audioManager.GetAudioClip("wormWhipAttack"));
		mSoundScream				= AddSoundSource(audioManager, mSoundScream, audioManager.GetAudioClip("wormScream"));

		
		// Idle loops because it is queued after birth and faded back to after each action, so it
		// must keep playing between attacks.
		mSecondRootAnimation[mSecondAnimIdle].wrapMode = WrapMode.Loop;

		// Every claw starts intact; NotifyDamageableTargetKilled swaps in a damaged one later.
		for(int loop = 0; loop < NUM_CLAWS; loop++)
		{
			mDamagedClaws[loop].SetActive(false);
		}
		
		mSpine3Animation[mAnimFireballLow].blendMode = AnimationBlendMode.Additive;
		
		// Body clips on the second root share layer 1 and blend, so a crossfade replaces one with
		// another; the mesh clips below sit on layer 10 as additive, adding a strike on top of
		// whichever body clip plays.
		mSecondRootAnimation[mSecondAnimIdle].layer = 1;
		mSecondRootAnimation[mSecondAnimIdle].blendMode = AnimationBlendMode.Blend;		

		mSecondRootAnimation[mSecondAnimFireballMiddle].layer = 1;
		mSecondRootAnimation[mSecondAnimFireballMiddle].blendMode = AnimationBlendMode.Blend;
		
		mSecondRootAnimation[mSecondAnimBirth].layer = 1;
		mSecondRootAnimation[mSecondAnimBirth].blendMode = AnimationBlendMode.Blend;
		
		mSecondRootAnimation[mSecondAnimScream].layer = 1;
		mSecondRootAnimation[mSecondAnimScream].blendMode = AnimationBlendMode.Blend;
		
		mSecondRootAnimation[mSecondAnimLunge].layer = 1;
		mSecondRootAnimation[mSecondAnimLunge].blendMode = AnimationBlendMode.Blend;
		
		mSecondRootAnimation[mSecondAnimWhip].layer = 1;
		mSecondRootAnimation[mSecondAnimWhip].blendMode = AnimationBlendMode.Blend;
		
		mSecondRootAnimation[mSecondAnimDeath].layer = 1;
		mSecondRootAnimation[mSecondAnimDeath].blendMode = AnimationBlendMode.Blend;
		
		mMeshAnimation[mAnimLunge].layer = 10;
		mMeshAnimation[mAnimLunge].blendMode = AnimationBlendMode.Additive;
		
		mMeshAnimation[mAnimFireballHigh].layer = 10;
		mMeshAnimation[mAnimFireballHigh].blendMode = AnimationBlendMode.Additive;
		
		mMeshAnimation[mAnimDeath].layer = 10;
		mMeshAnimation[mAnimDeath].blendMode = AnimationBlendMode.Additive;
		
		mMeshAnimation[mAnimScream].layer = 10;
		mMeshAnimation[mAnimScream].blendMode = AnimationBlendMode.Additive;
		
		mMeshAnimation[mAnimWhip].layer = 10;
		mMeshAnimation[mAnimWhip].blendMode = AnimationBlendMode.Additive;
		
		// Lunge runs at 1.15 speed except on level 1. With mHeightMoveSpeed 20, level 2 moves at
		// 23 and level 3 at 26; levels outside 1 to 3 leave mActualHeightMoveSpeed as it was.
		float lungeAnimSpeed = 1.15f;
		
		if(mAILevel == 1)
		{
			mActualHeightMoveSpeed = mHeightMoveSpeed;
			lungeAnimSpeed = 1;
		}
		else if(mAILevel == 2)
		{
			mActualHeightMoveSpeed = mHeightMoveSpeed * 1.15f;
		}
		else if(mAILevel == 3)
		{
			mActualHeightMoveSpeed = mHeightMoveSpeed * 1.3f;
		}
		
		mSecondRootAnimation[mSecondAnimLunge].speed = lungeAnimSpeed;
		mSecondRootAnimation[mSecondAnimWhip].speed = 1.0f;
		
		//Setup pool
		int numberOfFireball = NPool.GetInstance().GetNumberOfPoolObjects(mFireballPrefab);
		
		// Keeps at least two fireballs in the pool: with none present two are created, with one
		// present one more.
		if(numberOfFireball < 2)
		{
			NPool.GetInstance().PreInstantiate(mFireballPrefab, 2 - numberOfFireball);
		}
						
		// Tick stays in the birth state until both birth clips have ended.
		DoBirth();
		
		mAttackCountdown = mAttackRate;
		// Adds 0 to 2 random seconds so the first move does not come at a fixed time.
		mMoveCountdown = mMoveTimer + UnityEngine.Random.Range(0.0f, 2);
		
		// Paired with the Start Level Scroll broadcast in Destroy.
		Messenger.Broadcast("Stop Level Scroll");
		
	}
	
	public override void Destroy()
	{
		Messenger.Broadcast("Start Level Scroll");
		
		base.Destroy();
	}
	
	public override void Kill(bool bPlayDeathAnim)
	{
		// Returns early once killed. The death state is set even without the animation, so Tick
		// still sinks the body; the spine clip is stopped first so its additive pose does not
		// overlay the death clip.
		if(IsKilled)
		{
			return;
		}
		
		if(mActionState != ACTION_STATE.ACTION_DEATH)
		{
			mActionState = ACTION_STATE.ACTION_DEATH;
		
			if(bPlayDeathAnim)
			{
				if(mSpine3Animation.isPlaying)
				{
					mSpine3Animation.Stop();
				}
				
				mSecondRootAnimation.CrossFade(mSecondAnimDeath);
				
				if(mSoundScream != null && !mSoundScream.isPlaying)
				{
					GameDirector.GetInstance().NAudioManager.PlaySoundSource(mSoundScream, 1);
				}
			}
		}
		
		base.Kill (bPlayDeathAnim);
	}
	
	public override void PauseEverything()
	{
		base.PauseEverything();
		
	}
	
	public override void UnpauseEverything()
	{
		base.UnpauseEverything();
	}
	
	public override bool Tick ()
	{
		// Check if we are done with that creep
		bool tickValue	= base.Tick ();
		float	deltaTime		= GameDirector.GameDeltaTime;

		// Counts the move cooldown down every frame, whatever the state.
		if(mMoveCountdown >= 0)
		{
			mMoveCountdown = Mathf.Max(0.0f, mMoveCountdown - deltaTime);
		}
				
		
		// Based on the current state, perform certain actions
		if(mActionState == ACTION_STATE.ACTION_BIRTH)
		{
			// When both birth clips have ended the worm heads for the player; if it already sits
			// in place, MoveToPlayer leaves the state unchanged and this check repeats next frame.
			if(!mRootAnimation.IsPlaying(mRootAnimBirth) && !mSecondRootAnimation.IsPlaying(mSecondAnimBirth))
			{
				mDamageTargetRadarCooldown = 0.1f;
				MoveToPlayer();
			}
		}
		else if(mActionState == ACTION_STATE.ACTION_DEATH)
		{
			Vector3 position 		= transform.position;
			
			// Sinks at half the move speed until below y -140; with a speed of 20 it drops 10
			// units per second.
			if(position.y > -140.0f)
			{
			    position.y				= transform.position.y - mActualHeightMoveSpeed * 0.5f * deltaTime;
				
				transform.position 		= position;
			}
		}
		else if(mActionState == ACTION_STATE.ACTION_FIREBALL)
		{
			// The attack ends only once none of the three fireball clips plays. Until then the
			// spawn countdown runs, and setting it to zero after SpawnFireball keeps it to one
			// fireball per attack.
			if(!mMeshAnimation.IsPlaying(mAnimFireballHigh) && !mSecondRootAnimation.IsPlaying(mSecondAnimFireballMiddle) && !mSpine3Animation.isPlaying)
			{
				GoToIdleState();
			}
			else if(mFireballSpawnCountdown > 0.0f)
			{
				mFireballSpawnCountdown -= deltaTime;

				if(mFireballSpawnCountdown <= 0.0f)
				{
					SpawnFireball();
					
					mFireballSpawnCountdown = 0;
				}
			}
		}
		else if(mActionState == ACTION_STATE.ACTION_SCREAM)
		{
			if(!mSecondRootAnimation.IsPlaying(mSecondAnimScream))
			{
				GoToIdleState();
			}
		}
		else if(mActionState == ACTION_STATE.ACTION_WHIP)
		{
			if(!mMeshAnimation.IsPlaying(mAnimWhip))
			{
				GoToIdleState();
			}
		}
		else if(mActionState == ACTION_STATE.ACTION_LUNGE)
		{
			if(!mMeshAnimation.IsPlaying(mAnimLunge))
			{
				GoToIdleState();
			}
		}
		else if(mActionState == ACTION_STATE.ACTION_MOVING)
		{
			Vector3	diff					= mMoveToPosition - transform.position;
			float	distance				= diff.magnitude;
			// Arrival counts within the larger of 5 units and one frame's step, so a step longer
			// than the remaining distance ends the move instead of overshooting; speed 40 at 0.02
			// seconds gives a 0.8 step and a 5-unit radius.
			float	moveStepVal				= mActualHeightMoveSpeed * deltaTime;
			float	maxMoveStep				= Mathf.Max(5, moveStepVal);
			
			if(distance <= maxMoveStep)
			{
				// On arrival the move cooldown restarts and a new attack is picked at once,
				// without passing through idle.
				mMoveCountdown = mMoveTimer + UnityEngine.Random.Range(0.0f, 2);
				
				DoNewNextAttack();
			}
			else
			{
				Vector3	newMovePosition		= transform.position + diff.normalized * moveStepVal;
				
				transform.position = newMovePosition;
			}
		}
		else if(mActionState == ACTION_STATE.ACTION_IDLE)
		{
			// Counts down only while positive; DoNewNextAttack runs on the frame it reaches zero
			// or below.
			if(mAttackCountdown > 0.0f)
			{
				mAttackCountdown -= deltaTime;
				if(mAttackCountdown <= 0.0f)
				{
					DoNewNextAttack();
				}
			}
		}
		
		return tickValue;
	}
	
	private void DoBirth()
	{
		mRootAnimation.Play(mRootAnimBirth);
		
		mSecondRootAnimation.Play(mSecondAnimBirth);
		// Idle is queued to fade in when the birth clip ends.
		mSecondRootAnimation.CrossFadeQueued(mSecondAnimIdle);

		mActionState = ACTION_STATE.ACTION_BIRTH;
	}
	
	private void GoToIdleState()
	{
		mActionState = ACTION_STATE.ACTION_IDLE;
		
		if(!mSecondRootAnimation.IsPlaying(mSecondAnimIdle))
		{
			mSecondRootAnimation.CrossFade(mSecondAnimIdle, 0.5f);
		}
		
		// Picks the next attack delay at random; with mAttackRate 2 it falls between 0.3 and 3.2
		// seconds.
		mAttackCountdown = UnityEngine.Random.Range(0.3f, mAttackRate + 1.2f);
		
	}
	
	private void DoScream()
	{
		// Only starts from idle; DoNewNextAttack sets idle first, so its scream choice takes
		// effect.
		if(mActionState == ACTION_STATE.ACTION_IDLE)
		{
			mActionState = ACTION_STATE.ACTION_SCREAM;
			
			mSecondRootAnimation.CrossFade(mSecondAnimScream, 0.5f);
			
			if(mSoundScream != null && !mSoundScream.isPlaying)
			{
				GameDirector.GetInstance().NAudioManager.PlaySoundSource(mSoundScream, 1);
			}
		}
	}
	
	private void DoWhipAttack()
	{
		// Ignores calls while dead or already whipping; the whip sound is shared with the lunge
		// and is not restarted while it still plays.
		if(mActionState == ACTION_STATE.ACTION_DEATH || mActionState == ACTION_STATE.ACTION_WHIP)
		{
			return;
		}
		
		mActionState = ACTION_STATE.ACTION_WHIP;
		
		mMeshAnimation.CrossFade(mAnimWhip, 0.5f);
		
		if(mSoundAttackWhip != null && !mSoundAttackWhip.isPlaying)
		{
			GameDirector.GetInstance().NAudioManager.PlaySoundSource(mSoundAttackWhip, 1);
		}
	}
	
	private void DoFireballHigh()
	{
		if(mActionState == ACTION_STATE.ACTION_DEATH || mActionState == ACTION_STATE.ACTION_FIREBALL)
		{
			return;
		}
		
		mActionState = ACTION_STATE.ACTION_FIREBALL;
		
		mMeshAnimation.CrossFade(mAnimFireballHigh, 0.5f);
		
		// Tick spawns the fireball when this countdown runs out.
		mFireballSpawnCountdown = mFireballSpawnTimer;
		
		GameDirector.GetInstance().NAudioManager.PlayDelayedSoundEffect(0.5f, GameDirector.GetInstance().NAudioManager.GetAudioClip("wormFireball"), 0.5f);
	}
	
	private void DoFireballMiddle()
	{		
		if(mActionState == ACTION_STATE.ACTION_DEATH || mActionState == ACTION_STATE.ACTION_FIREBALL)
		{
			return;
		}
		
		mActionState = ACTION_STATE.ACTION_FIREBALL;
		
		// Uses the body layer rather than the mesh layer, so SpawnFireball keeps the base speed.
		mSecondRootAnimation.CrossFade(mSecondAnimFireballMiddle, 0.5f);
		
		mFireballSpawnCountdown = mFireballSpawnTimer;
		
		GameDirector.GetInstance().NAudioManager.PlayDelayedSoundEffect(0.5f, GameDirector.GetInstance().NAudioManager.GetAudioClip("wormFireball"), 0.5f);
	}
	
	private void DoFireballLow()
	{			
		if(mActionState == ACTION_STATE.ACTION_DEATH || mActionState == ACTION_STATE.ACTION_FIREBALL)
		{
			return;
		}
		
		mActionState = ACTION_STATE.ACTION_FIREBALL;
		
		
		mSecondRootAnimation.CrossFade(mSecondAnimFireballMiddle, 0.5f);
		
		mFireballSpawnCountdown = mFireballSpawnTimer;
		
		GameDirector.GetInstance().NAudioManager.PlayDelayedSoundEffect(0.5f, GameDirector.GetInstance().NAudioManager.GetAudioClip("wormFireball"), 0.5f);
	}
	
	private void SpawnFireball()
	{
	    NPool nPool = NPool.GetInstance();
		// Nothing spawns if the pool returns no object.
		NPoolGameObj nPoolObj = nPool.GetFreeObject(mFireballPrefab, true);
		
		if(nPoolObj != null)
		{
			float realFireballSpeed = mFireballSpeed;
			
			// A high fireball flies 1.5 times faster, so mFireballSpeed 100 becomes 150; every
			// fireball travels along the spawn point's negative right axis.
			if(mMeshAnimation.IsPlaying(mAnimFireballHigh))
			{
				realFireballSpeed *= 1.5f;
			}			
						
			WormFireball	fireball = nPoolObj.CachedGameObject.GetComponent<WormFireball>();
			fireball.Spawn(NID, mFireballSpawnTransform.position, mFireballDamage, realFireballSpeed, mFireballLifetime, -mFireballSpawnTransform.right);
		}
	}
	
	private void DoLungeAttack()
	{
		if(mActionState == ACTION_STATE.ACTION_DEATH || mActionState == ACTION_STATE.ACTION_LUNGE)
		{
			return;
		}
		
		mActionState = ACTION_STATE.ACTION_LUNGE;
		
		mMeshAnimation.CrossFade(mAnimLunge, 0.5f);
		
		if(mSoundAttackWhip != null && !mSoundAttackWhip.isPlaying)
		{
			GameDirector.GetInstance().NAudioManager.PlaySoundSource(mSoundAttackWhip, 1);
		}
	}

	private void DoNewNextAttack()
	{
		PlayerController	player			= GameDirector.GetInstance().Player;
		
		if(player != null)
		{
			if(player.IsControllerKilled())
			{
				return;
			}

			// One roll from 0 to 99 drives both the move and the attack choice. With the move
			// cooldown done, 60 to 99 tries MoveToPlayer and 30 to 59 tries MoveToRightSide;
			// either may leave the state idle, and then an attack is still chosen.
			int rand				= UnityEngine.Random.Range(0, 100);

			// Resetting to idle first lets the check below tell whether a move began, and lets
			// DoScream, which needs idle, succeed.
			mActionState			= ACTION_STATE.ACTION_IDLE;

			if(mMoveCountdown <= 0)
			{
				if(rand >= 60)
				{
					MoveToPlayer();
				}
				else if(rand >= 30)
				{
					MoveToRightSide();
				}
			}
						
			if(mActionState != ACTION_STATE.ACTION_MOVING && mActionState != ACTION_STATE.ACTION_SCREAM)
			{
				Vector3		playerPosition		= player.transform.position;

				// Compares the worm with the spot 50 units below the player. With the player at y
				// 0 and the worm at y -100 this gives 50, the second band, where a roll of 8 to 25
				// whips when in range and anything else fires high.
				float		heightDiff			= playerPosition.y - 50.0f - transform.position.y;
				float		maxLungeDistance	= 160.0f;
				float		xDistance			= transform.position.x - playerPosition.x;
				// In range only when the worm is right of the player by at most 160 units.
				bool		withinLungeDistance	= xDistance >= 0 && xDistance <= maxLungeDistance;
				
				
				// Rolls 0 to 7 scream, 8 percent of picks.
				if(rand <= 7) // must be low number other wise it is spamming
				{
					DoScream();
				}
				else if(heightDiff > 60.0f)
				{
					DoFireballHigh();
				}
				else if(heightDiff > 5.0f)
				{
					if(rand <= 25 && withinLungeDistance)
					{
						DoWhipAttack();
					}					
					else
					{
						DoFireballHigh();
					}
					
				}
				else if(heightDiff > -35.0f)
				{
					// Integer Range excludes its maximum, so this yields 1 or 2; out of range,
					// both fall back to a middle fireball.
					int		attackRand		= UnityEngine.Random.Range(1, 3);
				
					if(attackRand == 1 && withinLungeDistance)
					{
						DoLungeAttack();
					}
					else if(attackRand == 2 && withinLungeDistance)
					{
						DoWhipAttack();
					}
					else
					{
						DoFireballMiddle();
					}
				}
				else if(heightDiff > -40.0f)
				{
					DoFireballLow();
				}
				else
				{
					// Yields 1 to 4; a lunge or whip roll out of range moves toward the player
					// instead.
					int		attackRand		= UnityEngine.Random.Range(1, 5);
					
					if(attackRand == 1)
					{
						DoFireballMiddle();
					}
					else if(attackRand == 2 && withinLungeDistance)
					{
						DoLungeAttack();
					}
					else if(attackRand == 3)
					{
						DoFireballHigh();
					}
					else if(attackRand == 4 && withinLungeDistance)
					{
						DoWhipAttack();
					}
					else
					{
						MoveToPlayer();
					}
				}
				
			}
		}
		
		return;
	}
	
	private void DoRandomAttack()
	{
		int		rand = UnityEngine.Random.Range(0, 100);
		
		if(rand < 20)
		{
			DoFireballLow();
		}
		else if(rand < 40)
		{
			DoFireballHigh();
		}
		else if(rand < 60)
		{
			DoLungeAttack();
		}
		else if(rand < 80)
		{
			DoFireballMiddle();
		}
		else
		{
			DoWhipAttack();
		}
	}
	
	private void MoveToPlayer()
	{		
	    PlayerController	player			= GameDirector.GetInstance().Player;
		
		if(player != null)
		{
			if(player.IsControllerKilled())
			{
				return;
			}
			Vector3		playerPosition		= player.transform.position;

			// Starts from the current position so an axis already in place stays put; if neither
			// axis needs a change, mActionState is left as it was.
			mMoveToPosition					= transform.position;
			
			// Move up or down to the vertical position above 
			float	heightOffset			= 50.0f;
			float	heightDiff				= playerPosition.y - heightOffset - transform.position.y;
			
			// Aligns y to 50 below the player when it is off by more than 5 units.
			if(heightDiff < -5 || heightDiff > 5)
			{
				mMoveToPosition.y = playerPosition.y - heightOffset;
			
				mActionState			= ACTION_STATE.ACTION_MOVING;
			}
			
			// Move worm so we can dodge when worm swipes
			float	horizontalOffset		= 130.0f;
			float	xDistance				= transform.position.x - playerPosition.x;
			
			// Moves x when the worm is left of the player or more than 130 to the right, aiming
			// 120 right of the player capped at 130. A player at x -50 gives 70; at x 30 it would
			// give 150 and is capped to 130.
			if(xDistance < 0 || xDistance > horizontalOffset)
			{
				mMoveToPosition.x = playerPosition.x + horizontalOffset - 10;
				
				if(mMoveToPosition.x > 130.0f)
				{
					mMoveToPosition.x = 130.0f;
				}
			
				mActionState			= ACTION_STATE.ACTION_MOVING;
			}
		}
	}
	
	private void MoveToRightSide()
	{
		Vector3		position			= transform.position;

		// Acts only at x 40 or less, picking a target at random in x 70 to 80 and y -60 to -26 and
		// keeping z.
		if(position.x <= 40)
		{
			mMoveToPosition = new Vector3(UnityEngine.Random.Range(70.0f, 80.0f), 
							  		      UnityEngine.Random.Range(26.0f, 60.0f) * -1, 
								  	      position.z);
				
			mActionState = ACTION_STATE.ACTION_MOVING;
		}
	}
	
	/// Claws' state is tied to player damage
	public override void NotifyDamageableTargetKilled(DamagebleTarget inTarget)
	{
		// Swaps only the first claw whose object matches the killed target; any other target
		// leaves the claws unchanged.
		for(int loop = 0; loop < NUM_CLAWS; loop++)
		{
			if(mNormalClaws[loop] == inTarget.mAssociatedGameObject)
			{
				mNormalClaws[loop].SetActive(false);
				mDamagedClaws[loop].SetActive(true);
				
				break;
			}
		}
	}
	
	public void PlayBirthSound()
	{		
		GameDirector.GetInstance().NAudioManager.PlaySoundSource(mSoundBirth, 1);
	}
}
