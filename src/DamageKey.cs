/*
 * Any damage unlocks a BaseKey on the same object, if there is one, and the hit is always reported
 * as taken.
 */
using UnityEngine;

public class DamageKey : Damageable
{
	BaseKey theKey;
    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1)
    {
		theKey = GetComponent<BaseKey>();
		if(theKey)
        {
			theKey.Unlock();
        }
		return true;
    }
}
