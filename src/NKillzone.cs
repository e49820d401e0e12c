/*
 * Kills enemies and removes projectiles that enter this object's trigger collider. Awake caches
 * the projectile layer index. OnTriggerEnter checks the tag first, so an object tagged as an enemy
 * target is never handled as a projectile.
 */
using UnityEngine;

public class NKillzone : MonoBehaviour
{
    private int mProjectileLayer = 0;

    void Awake()
    {
        // If no layer has this name, NameToLayer returns -1, which matches no object's layer.
        mProjectileLayer = LayerMask.NameToLayer("LayerProjectile");
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("EnemyTarget"))
        {
            DamagebleTarget damagableTarget = other.GetComponent<DamagebleTarget>();
            // Only targets flagged as affected by the killzone are killed.
            if (damagableTarget != null && damagableTarget.IsKillzoneAffected)
            {
                NController controller = damagableTarget.GetController();
                // The kill goes through the controller unless it is already killed or destroyed;
                // only then is the target itself killed, and only if it is still live.
                if (controller != null && controller.IsKilled == false && controller.IsDestroyed == false)
                {
                    controller.Kill(false);
                }
                else if (damagableTarget.IsLive())
                {
                    damagableTarget.Kill(false);
                }
            }
        }
        else if (other.gameObject != null && other.gameObject.layer == mProjectileLayer)
        {
            ProjectileAI projectile = other.gameObject.GetComponent<ProjectileAI>();
            if (projectile != null)
            {
                projectile.SetDestroySelf();
            }
        }
    }
}
