/*
 * A HitKey that reports hits as handled without acting once endLock is unlocked; until then, hits
 * pass to HitKey.
 */
using UnityEngine;

public class HitKeyChain : HitKey
{			
	public BaseLock endLock;

	public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1f)
	{	
		if(!endLock.IsLocked())
			return true;
			
		return base.ReceiveDamage(dmg, poiseDmg, originPos, hitPos, type, hitForce);
	}
}
