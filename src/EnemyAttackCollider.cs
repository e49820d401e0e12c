using UnityEngine;

/// <summary>
/// Base class for enemy attack colliders.
/// </summary>
public class EnemyAttackCollider : NGameObject
{
    public int mDamage;

    protected AIController mAIController;


    public virtual void Spawn(uint inParentNID, AIController aiController)
    {
        //let the base object take care of parenting/child connections
        base.Spawn(inParentNID);
        mAIController = aiController;

    }

    /// <summary>
    /// Stay, not Enter, so damage is applied on every physics step while touching. Any rate limit
    /// has to come from TakeDamage.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (other.tag == "PlayerTarget")
        {
            Debug.Log("Enemy collided with player");
            DamagebleTarget damageableTarget = other.GetComponent<DamagebleTarget>();
            if (damageableTarget != null)
            {
                damageableTarget.TakeDamage(ParentNID, mDamage, false, 1);
            }
        }

    }
}
