/*
 * Adds a hit flash to a damageable target. When TakeDamage applies damage, an easer starts, and
 * each Tick tints the listed mesh and skinned mesh renderers from red toward white. Destroy
 * restores white if a flash is still running.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialDamageableTarget : DamagebleTarget
{
	public float
		mHighlightDuration	= 0.0f;
	protected NEaser
		mHighlightInfo		= null;
	private int
		mNumDamageMeshRenderers		= 0,
		mNumDamageSkinnedMeshRenderers	= 0;
	public ParticleSystem
		mExplosionParticleSystem	= null;
	public List<MeshRenderer>
		mDamageMeshRenderers		= new List<MeshRenderer>();
	public List<SkinnedMeshRenderer>
		mDamageSkinnedMeshRenderers	= new List<SkinnedMeshRenderer>();

	public override void Awake()
	{
		base.Awake();

		// Renderer counts are cached here, so renderers added to the lists after Awake are never
		// tinted or restored.
		mNumDamageMeshRenderers		= mDamageMeshRenderers.Count;
		mNumDamageSkinnedMeshRenderers	= mDamageSkinnedMeshRenderers.Count;

		// The easer exists only with a positive duration and at least one renderer, and every
		// later use checks it for null.
		if ( mHighlightDuration > 0.0f )
		{
			if ( mNumDamageSkinnedMeshRenderers > 0 || mNumDamageMeshRenderers > 0 )
				mHighlightInfo	= new NEaser( NEaser.NEASE_TYPE.NEASE_OUT );
		}
	}

	public override void Destroy()
	{
		if ( mHighlightInfo != null && mHighlightInfo.IsActive() )
		{
			mHighlightInfo.Deactivate();

			// restore original colour..
			if ( mDamageMeshRenderers != null && mNumDamageMeshRenderers > 0 )
			{
				for ( int i = 0; i < mNumDamageMeshRenderers; i++ )
					mDamageMeshRenderers[i].material.color	= Color.white;
			}
			if ( mDamageSkinnedMeshRenderers != null && mNumDamageSkinnedMeshRenderers > 0 )
			{
				for ( int j = 0; j < mNumDamageSkinnedMeshRenderers; j++ )
					mDamageSkinnedMeshRenderers[j].material.color	= Color.white;
			}
		}

		base.Destroy();
	}

	public override bool Tick()
	{
		if ( mHighlightInfo != null && mHighlightInfo.IsActive() )
		{
			float highlightValue	= mHighlightInfo.CalculateValue();

			if ( mDamageMeshRenderers != null && mNumDamageMeshRenderers > 0 )
			{
				for ( int i = 0; i < mNumDamageMeshRenderers; i++ )
				{
					Color color	= mDamageMeshRenderers[i].material.color;
					// Red stays at 1 while green and blue take the eased value: 0 gives pure red,
					// and 1 gives white.
					color.r		= 1.0f;
					color.g		= highlightValue;
					color.b		= highlightValue;
					color.a		= 1.0f;
					mDamageMeshRenderers[i].material.color	= color;
				}
			}
			if ( mDamageSkinnedMeshRenderers != null && mNumDamageSkinnedMeshRenderers > 0 )
			{
				for ( int j = 0; j < mNumDamageSkinnedMeshRenderers; j++ )
				{
					Color color	= mDamageSkinnedMeshRenderers[j].material.color;
					color.r		= 1.0f;
					color.g		= highlightValue;
					color.b		= highlightValue;
					color.a		= 1.0f;
					mDamageSkinnedMeshRenderers[j].material.color	= color;
				}
			}
		}

		return base.Tick();
	}

	public override bool TakeDamage( uint instigatorNID, int inDamage, bool isPlayerWeapon, int inScoreMultiplier )
	{
		// The flash starts only when the base class actually subtracted hit points, so refused or
		// zero damage does not flash.
		bool
			bAppliedDamage = base.TakeDamage( instigatorNID, inDamage, isPlayerWeapon, inScoreMultiplier );

		// flash on hit..
		if ( bAppliedDamage && mHighlightDuration > 0.0f && mHighlightInfo != null )
			mHighlightInfo.Activate( mHighlightDuration, 0.0f, 1.0f );

		return bAppliedDamage;
	}
}
