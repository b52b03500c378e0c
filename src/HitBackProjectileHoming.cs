/*
 * Once a target is set, every fixed step turns the bullet toward that target's current position.
 */
using UnityEngine;

public class HitBackProjectileHoming : HitBackProjectile {
	Damageable damageTarget;
	protected override void setHomingTarget(Damageable dmg) {
		damageTarget = dmg;
	}
	protected override void FixedUpdate() {
		base.FixedUpdate();
		if (damageTarget != null) {
			Vector3 v = damageTarget.transform.position - transform.position;
			bullet.ChangeDirection(v, 1f);
		}
	}
}
