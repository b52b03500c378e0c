/*
 * A bullet whose child subBullet weaves sideways on a sine driven by rotationSpeed, with the sway
 * ramping up to wavePower within half a second, while the root faces its velocity. Shoot ignores
 * the power argument, and any ChangeDirection freezes the weave.
 */
using UnityEngine;


public class RingBullet : Bullet {

	public float rotationSpeed;
	public float wavePower;

	public Transform subBullet;
	float useWavePower;
	Vector3 pos;
	float a;
	bool hit;
	protected override void FixedUpdate() {
		base.FixedUpdate();
		if (hit) {
			return;
		}
		if (useWavePower < wavePower) {
			useWavePower += Time.fixedDeltaTime * wavePower * 2f;
		}
		pos.x = Mathf.Sin(a) * useWavePower;
		subBullet.localPosition = pos;
		if (body) {
			transform.forward = body.velocity.normalized;
		}
		a += Time.fixedDeltaTime * rotationSpeed;
	}

	public override void Shoot(Vector3 dir, float power = 1f) {
		base.Shoot(dir, 1f);
	}
	public override void ChangeDirection(Vector3 newDir, float multiplier = 1f) {
		hit = true;
		base.ChangeDirection(newDir, multiplier);
	}
}
