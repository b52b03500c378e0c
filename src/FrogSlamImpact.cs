/*
 * Each physics step while maxTime is positive and the player is within the sphere collider's
 * radius, this deals 1 damage with hit force 2, then counts maxTime down by the fixed step.
 */
using UnityEngine;

public class FrogSlamImpact : SlamImpact
{
    private void FixedUpdate()
    {
        if (maxTime > 0 && Vector3.Distance(transform.position, PlayerGlobal.instance.transform.position) < sphereCollider.radius)
        {
            DamageablePlayer d = PlayerGlobal.instance.GetComponent<DamageablePlayer>();
            Vector3 dif = PlayerGlobal.instance.transform.position - transform.position;
            if (d)
            {
                d.ReceiveDamage(1f, 5, transform.position, dif.normalized + PlayerGlobal.instance.transform.position, Damageable.DamageType.Standard, 2f);
            }
        }

        maxTime -= Time.fixedDeltaTime;
    }
}
