/*
 * A fireball of the Silent Servant. Thrown in an arc to a point of its orbit, it then circles the
 * orbit transform at orbitRadius, spaced by orbitAngle and turned by its master's fireballAngle,
 * burning the player on contact. It goes out when its master dies.
 */
using UnityEngine;

public class SilentFireball : HurlPot {
	public float orbitRadius = 4f;
	public float orbitHeight = 1f;
	public float hitRadius = 1f;

	[HideInInspector]
	public float orbitAngle;
	[HideInInspector]
	public Transform orbit;
	[HideInInspector]
	public AI_SilentServant masterServant;

	bool orbiting;
	float hitCooldown;

	protected override void Update(){
		if (masterServant != null && !masterServant.IsAlive()) {
			Destroy(gameObject);
			return;
		}

		if (orbiting) {
			updateOrbit();
			return;
		}

		base.Update();
	}

	void updateOrbit(){
		if (orbit == null)
			return;

		float angle = orbitAngle + (masterServant ? masterServant.fireballAngle : 0f);
		Vector3 target = orbit.position + Quaternion.Euler(0f, angle, 0f) * Vector3.forward * orbitRadius + Vector3.up * orbitHeight;
		transform.position = Vector3.Lerp(transform.position, target, Time.deltaTime * 8f);

		if (hitCooldown > 0f) {
			hitCooldown -= Time.deltaTime;
			return;
		}

		if (PlayerGlobal.instance) {
			Vector3 diff = PlayerGlobal.instance.transform.position + Vector3.up - transform.position;
			if (diff.magnitude < hitRadius) {
				Damageable dmg = PlayerGlobal.instance.GetComponent<Damageable>();
				if (dmg && !dmg.IsInvul()) {
					dmg.ReceiveDamage(1f, 0.5f, transform.position, PlayerGlobal.instance.transform.position, Damageable.DamageType.Fire);
					hitCooldown = 1f;
				}
			}
		}
	}

	// Reaching its point it joins the orbit instead of breaking.
	protected override void land(){
		orbiting = true;
	}
}
