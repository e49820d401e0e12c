/*
 * Missile weapon variant whose mScanMode flag switches locking from manual targeting to its own
 * trigger contacts. In scan mode DoManualTargetting refuses, while trigger enter and stay lock
 * targets through the base version once the fire cooldown has run out.
 */
using UnityEngine;

// gameplay
public class WeaponScanner : WeaponMissile
{
	// For autotargeting
    public bool mScanMode = false;


	public override void Spawn(uint inParentNID, NController inController, NInventoryWeaponProfile weaponProfile)
	{
		base.Spawn(inParentNID, inController, weaponProfile);
	}


	public override bool DoManualTargetting(Collider other, Vector3 hitPoint)
    {
        if (mScanMode == true)
        {
            return false;
        }

		return base.DoManualTargetting(other, hitPoint);
    }


    void OnTriggerEnter(Collider other)
    {
        if (mScanMode == true)
        {
            if (mFireCooldown <= 0.0f)
            {
                base.DoManualTargetting(other, other.transform.position);
            }
        }
    }

    void OnTriggerStay(Collider other)
    {
		if (mScanMode == true)
		{
			if (mFireCooldown <= 0.0f)
			{
				base.DoManualTargetting(other, other.transform.position);
			}
		}
    }
}
