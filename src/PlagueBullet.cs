/*
 * A bullet whose lifetime is maxTime plus a random offset within maxTimeVariation. Its speed
 * follows speedCurve over that lifetime, while a child shaker jitters by up to 0.2 units scaled by
 * the curve read backwards. At the end it makes a spark and destroys itself.
 */
using UnityEngine;

public class PlagueBullet : Bullet {

	public float maxTime;
	public float maxTimeVariation;
	public AnimationCurve speedCurve;
    public Transform shaker;
	float timer;
	float maxShake = 0.2f;
	Vector3 shakePos;
	float useShake;
	protected override void Start() {
		base.Start();
		maxTime += Random.Range(-maxTimeVariation, maxTimeVariation);
	}
	protected override void FixedUpdate() {
		base.FixedUpdate();
		timer += Time.deltaTime / maxTime;
		useShake = maxShake * speedCurve.Evaluate(1f-timer);
		shakePos.x = Random.Range(-useShake, useShake);
		shakePos.y = Random.Range(-useShake, useShake);
		shakePos.z = Random.Range(-useShake, useShake);
		shaker.localPosition = shakePos;
		body.velocity = body.velocity.normalized * speedCurve.Evaluate(timer) * shootSpeed;
		if (timer >= 1f) {
			createSpark(transform.position, body.velocity.normalized, false);
			Destroy(gameObject);
		}
	}
}
