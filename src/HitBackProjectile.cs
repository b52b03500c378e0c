/*
 * Lets a hit send an enemy projectile back. When hit outside its 0.3 s invulnerability, it
 * redirects the Bullet along the player's input, or along the last input when the stick is idle,
 * bent toward enemies within 15 degrees and at speedMultiplier speed. It also puts twice the hit's
 * damage on the bullet and moves it to the PlayerBullets layer. It then removes itself, so a
 * projectile can be returned only once.
 */
using UnityEngine;

public class HitBackProjectile : Damageable {
	
	public float speedMultiplier = 2f;
	public GameObject sparksPrefab;

	public string hitSound = "ProjectileReturn";

	public Bullet bullet;

	float invulTime;

	protected override void Start() {
		base.Start();
		if (bullet == null) {
			bullet = GetComponent<Bullet>();
		}
	}
	protected virtual void FixedUpdate() {
		if (invulTime > 0f) {
			invulTime -= Time.fixedDeltaTime;
		}
	}
	public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1f) {
		if (bullet == null) {
			return false;
		}
		if (invulTime <= 0f) {
			invulTime = 0.30f;
			SetInvul(invulTime);
			Vector3 input = Buttons.LocalAxis3();
			if (input.magnitude <= 0.05f) {
				input = PlayerGlobal.instance.GetLastInput();
			}
			input = getHomingVector(input.normalized);
			bullet.ChangeDirection(input, speedMultiplier);
			bullet.damage = dmg * 2f;
			gameObject.layer = LayerMask.NameToLayer("PlayerBullets");
			if (sparksPrefab) {
				Debug.Log("SPARK");
				Vector3 v = originPos - hitPos;
				float angle = Mathf.Atan2(v.x, v.z);
			}
			GameTools.Wait(0.07f);
			SoundEngine.Event(hitSound, gameObject);
			if (bullet.gameObject != gameObject) {
				bullet.transform.position = transform.position;
				// When the Bullet is on another object, the bullet is moved to this point and this
				// object is snapped to its local origin.
				transform.localPosition = Vector3.zero;
			}
			Destroy(this);
			return true;
		}
		return false;
	}
	Vector3 getHomingVector(Vector3 input, float homingAngle = 15f) {
		return GameTools.GetHomingVector(bullet, input, LayerMask.GetMask("Enemy"), homingAngle, 30f, bullet.damageType);
	}
	protected virtual void setHomingTarget(Damageable dmg) {

	}
}
