/*
 * A bullet that accelerates from its initial shootSpeed to shootSpeedMax over maxAccelTime,
 * optionally steering toward the player while it accelerates. It drops a pooled FireColumn on the
 * ground below it every distPerColumn of travel.
 */
using UnityEngine;

public class FireColumnBullet : Bullet {

	public float distPerColumn;
	public float shootSpeedMax;
	public float maxAccelTime = 1f;
	public AnimationCurve shootSpeedCurve;
	float startShootSpeed;
	float timer;
	public float homingValue;

	Vector3 lastSpawnPoint;
	Vector3 vTemp;
	public float sineOffset;
	public float sineOffsetSpeed;
	float sinVal;

	public string fireBulletSpawnSound;
	protected override void Start() {
		base.Start();
		lastSpawnPoint = transform.position;
		startShootSpeed = shootSpeed;

		if (fireBulletSpawnSound != "") {
			SoundEngine.Event(fireBulletSpawnSound, gameObject);
		}
	}
	protected override void FixedUpdate() {
		base.FixedUpdate();

		if (sineOffset > 0f) {
			sinVal += Time.fixedDeltaTime * sineOffsetSpeed * (shootSpeed / shootSpeedMax);
		}

		if (timer < 1f) {
			timer += Time.fixedDeltaTime / maxAccelTime;
			shootSpeed = Mathf.Lerp(startShootSpeed, shootSpeedMax, shootSpeedCurve.Evaluate(timer));
			
			if (homingValue > 0f) {
				// Normalizing first means homingValue weighs the player direction against a unit
				// vector; the next line restores the speed.
				body.velocity = body.velocity.normalized + (PlayerGlobal.instance.transform.position - transform.position).normalized * homingValue;
			}
			body.velocity = body.velocity.normalized * shootSpeed;
		}

		checkSpawn();
	}
	void addColumn(Vector3 p) {
		Debug.Log("FireColumnPool AddColumn");
		lastSpawnPoint = p;
		RaycastHit h;
		if (FireColumnPool.pool && Physics.Raycast(p, Vector3.down, out h, 6f, Globals.instance.solidLayers)) {
			FireColumn col = FireColumnPool.pool.GetFireColumn();
			if (col) {
				if (sineOffset > 0f) {
					// With sineOffset set, columns swing sideways along the horizontal
					// perpendicular of the flight, and the swing grows with speed; their height
					// grows from half to full as acceleration completes.
					Vector3 normal = Quaternion.Euler(0f,90f,0f) * GetVelocity().normalized;
					col.SpawnAt(h.point + normal * sineOffset * Mathf.Sin(sinVal) * (shootSpeed / shootSpeedMax), 0.5f + (0.5f * timer));
				} else {
					col.SpawnAt(h.point, 1f);
				}
			}
		}
	}
	void checkSpawn() {
		vTemp = transform.position - lastSpawnPoint;
		while (vTemp.magnitude >= distPerColumn) {
			// Stepping in fixed increments from the last column keeps the spacing even even when
			// one step covers several columns; the break ends the loop for a spacing of zero or
			// less.
			addColumn(lastSpawnPoint + vTemp.normalized * distPerColumn);
			vTemp = transform.position - lastSpawnPoint;
			if (distPerColumn <= 0f) break;
		}
	}

}
