/*
 * Sends any damage to the boss's FinalHit and reports success, whatever the amount or type.
 */
using UnityEngine;

public class WeakSpot : Damageable
{
    public _BOSS boss;


    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1)
    {
        boss.FinalHit();

        return true;

    }

}
