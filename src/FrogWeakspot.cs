/*
 * Weak spot that passes every hit it takes on to its master, and only accepts hits from behind the
 * master.
 */
using UnityEngine;

public class FrogWeakspot : Damageable
{
    public FrogBoss master;

    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1)
    {
        base.ReceiveDamage(dmg, poiseDmg, originPos, hitPos, type, hitForce);
        master.WeakspotHit();

        return true;
    }

    public override bool CanHit(Vector3 origin, DamageType type)
    {
        // A dot below −0.1 means the origin lies behind the master's facing plane with a small
        // margin, roughly 96° or more from forward.
        return (Vector3.Dot((origin - master.transform.position).normalized, master.transform.forward) < -0.1f) && base.CanHit(origin, type);
    }
}
