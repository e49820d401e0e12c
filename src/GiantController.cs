/*
 * Plays a tk2d death clip once for a giant enemy and hands the body to its AIMover for a death
 * fall.
 */
using UnityEngine;

public class GiantController : AIController
{
    private tk2dAnimatedSprite mAnimSprite;
    private bool mHasPlayedDeath;
    public float mDeathFallSpeed = 0f;
	
	public override void Spawn(uint inParentID, int inWaveID, Vector3 inPos, float inLifeTime, int inAILevel, int inOverrideAIM, float moveSpeedScale)
    {
        base.Spawn(inParentID, inWaveID, inPos, inLifeTime, inAILevel, inOverrideAIM, moveSpeedScale);
        mAnimSprite = GetComponentInChildren<tk2dAnimatedSprite>();
        mHasPlayedDeath = false;
    }
	
    public override void Destroy()
    {
        mAnimSprite = null;
        base.Destroy();
    }

    public override void PlayDeathAnimation()
    {
        // The flag blocks repeats until the next Spawn resets it. Without a child sprite nothing
        // happens here, not even the fall.
        if (mAnimSprite != null && mHasPlayedDeath == false)
        {
            mAnimSprite.Play("SA_DeathBody");
            mHasPlayedDeath = true;

            AIMover mover = GetComponent<AIMover>();
            if (mover != null)
            {
                mover.GoToDeathFall();
            }
        }
    }
}
