/*
 * Boss damage handler: it runs the base damage handling, passes the raw damage to the WitchBoss on
 * the same object, and always returns true.
 */
using UnityEngine;

public class DamageableWitch : DamageableBoss {

	WitchBoss boss;

	protected override void Start(){
		base.Start ();
		boss = GetComponent<WitchBoss> ();
	}

	public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1f) {
		base.ReceiveDamage (dmg, poiseDmg, originPos, hitPos, type, hitForce);
			boss.TakeDmg (dmg);
		return true;
	}
}
