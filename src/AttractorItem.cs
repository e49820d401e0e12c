/*
 * Picks an attractor item's pull radius from its module level once at spawn, and AttractorRadius
 * reads the stored value.
 */
using UnityEngine;

public class AttractorItem : VehicleItem
{
	private float
		mAttractRadius;

	public float
		AttractorRadius
	{
		get { return mAttractRadius; }
	}

	public override void Spawn( uint inParentNID, PlayerController playerController, NInventoryModuleProfile moduleProfile )
	{
		// A repeat call returns here, so neither the base spawn nor the radius lookup runs twice.
		if ( IsSpawned == true )
			return;

		base.Spawn( inParentNID, playerController, moduleProfile );

		int moduleLevel		= moduleProfile.CurrentValue;
		// A level outside 1 to 5 only logs a warning and leaves the radius at its previous value,
		// which is zero if it was never set.
		if ( moduleLevel == 1 )
			mAttractRadius	= 22.0f;
		else if ( moduleLevel == 2 )
			mAttractRadius	= 30.0f;
		else if ( moduleLevel == 3 )
			mAttractRadius	= 38.0f;
		else if ( moduleLevel == 4 )
			mAttractRadius	= 48.0f;
		else if ( moduleLevel == 5 )
			mAttractRadius	= 58.0f;
		else
			Debug.LogWarning( "Attractor item level not set properly; unable to set attractor radius" );
	}
}
