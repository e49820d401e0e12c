/*
 * Gathers the DamagebleTarget components under this object at spawn and offers two operations over
 * them: reviving every dead one and finding the nearest one that can still be aimed at. The target
 * count is fixed when Spawn runs, so both loops see only the targets present at that time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CollisionTarget : NGameObject
{
	private int
		mNumTargets		= 0;
	public List<DamagebleTarget>
		mDynamicDamageTargets	= new List<DamagebleTarget>();

	public	virtual void Spawn( uint inParentNID, NController inController )
	{
		base.Spawn( inParentNID );

		DamagebleTarget [] damageableTargets = GetComponentsInChildren<DamagebleTarget>( true );
		for ( int i = 0, numTargets = damageableTargets.Length ; i < numTargets ; i++ )
		{
			// The Contains check keeps a repeated spawn from listing the same target twice.
			if ( mDynamicDamageTargets.Contains( damageableTargets[i] ) == false )
			{
				mDynamicDamageTargets.Add( damageableTargets[i] );
			}
		}
		mNumTargets		= mDynamicDamageTargets.Count;
	}

	public	override	void Destroy()
	{
		base.Destroy();
	}

	public void MakeDamageTargetsLive()
	{
		for ( int i = 0 ; i < mNumTargets ; i++ )
		{
			// already live..
			if ( mDynamicDamageTargets[i].IsLive() == false )
			{
				mDynamicDamageTargets[i].ComeAlive();
			}
		}
	}

	public DamagebleTarget GetClosestDamageTarget( Vector3 inPosition )
	{
		float
			closestDistance	= float.PositiveInfinity;
		DamagebleTarget
			closestTarget	= null,
			target		= null;

		for ( int i = 0 ; i < mNumTargets ; i++ )
		{
			target = mDynamicDamageTargets[i];

			// skip dead, fully auto targetted and armored targets..
			if ( target.IsLive() && target.IsFullyAutoTargetted() == false && target.mArmor == false )
			{
				// Distance is measured in the XY plane only, because z is zeroed. If no target
				// qualifies, the method returns null.
				Vector3 delta	= target.transform.position - inPosition;
				delta.z		= 0.0f;
				float distance	= delta.magnitude;
				if ( distance < closestDistance )
				{
					closestDistance	= distance;
					closestTarget	= target;
				}
			}
		}
		return closestTarget;
	}
}
