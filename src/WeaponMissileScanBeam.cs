/*
 * Shows or hides its own GameObject along with the scanner flag. While active, it passes every
 * trigger contact to the missile system's manual targeting, using the collider's position as the
 * hit point.
 */
using UnityEngine;

// gameplay
public class WeaponMissileScanBeam : MonoBehaviour
{
    public WeaponMissile mMissileSystem = null;

    private bool mScannerOn = false;



    public bool ScannerOn
    {
        get
        {
            return mScannerOn;
        }
    }


    // Turn on or off
    public void SetScannerState(bool on)
    {
        mScannerOn = on;

        NGUITools.SetActive(this.gameObject, mScannerOn);
    }



    void OnTriggerEnter(Collider other)
    {
        mMissileSystem.DoManualTargetting(other, other.transform.position);
    }

    void OnTriggerStay(Collider other)
    {
        mMissileSystem.DoManualTargetting(other, other.transform.position);
    }
}
