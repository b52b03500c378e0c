/*
 * A bullet that chases. Shot along a direction it turns towards the player for chaseTime seconds;
 * shot up, it rises, hangs in the air and then drops onto the target point it was given.
 */
using UnityEngine;

public class ChaserBullet : Bullet
{
	public float turnSpeed = 2f;
	public float chaseTime = 4f;
	public float dropSpeed = 30f;

	enum Mode
	{
		Chase,
		Rise,
		Drop
	}

	Mode mode = Mode.Chase;
	float chaseTimer;
	float dropTimer = 1f;
	Vector3 targetPos;
	bool hasTarget;

	protected override void Start()
	{
		base.Start();

		if (GrandmaBoss.instance)
			GrandmaBoss.instance.AddChaser(this);
	}

	public override void Shoot(Vector3 dir, float power = 1)
	{
		base.Shoot(dir, power);
		mode = Mode.Chase;
		chaseTimer = chaseTime;
	}

	// Launches the bullet upwards, leaning away from origin.
	public void ShootUp(Vector3 origin, float power)
	{
		Vector3 away = transform.position - origin;
		away.y = 0f;

		base.Shoot((Vector3.up * 2f + away.normalized).normalized, power);
		mode = Mode.Rise;
	}

	// After time seconds in the air the bullet drops onto pos.
	public void SetTargetPos(Vector3 pos, float time)
	{
		targetPos = pos;
		hasTarget = true;
		dropTimer = time;
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();

		if (!alive || !body)
			return;

		switch (mode)
		{
			case Mode.Chase:
				updateChase();
				break;
			case Mode.Rise:
				updateRise();
				break;
			case Mode.Drop:
				updateDrop();
				break;
		}
	}

	void updateChase()
	{
		if (chaseTimer <= 0f || !PlayerGlobal.instance)
			return;

		chaseTimer -= Time.fixedDeltaTime;

		Vector3 toPlayer = PlayerGlobal.instance.transform.position - transform.position;
		toPlayer.y = 0f;
		Vector3 current = body.velocity;
		current.y = 0f;

		Vector3 newDir = Vector3.Lerp(current.normalized, toPlayer.normalized, turnSpeed * Time.fixedDeltaTime).normalized;
		if (newDir.magnitude > 0.01f)
		{
			shootVector = newDir;
			body.velocity = newDir * speed;
		}
	}

	void updateRise()
	{
		// Slows to a hover at the top of the climb.
		body.velocity = Vector3.Lerp(body.velocity, Vector3.zero, Time.fixedDeltaTime * 3f);

		dropTimer -= Time.fixedDeltaTime;
		if (dropTimer <= 0f)
		{
			if (!hasTarget && PlayerGlobal.instance)
				targetPos = PlayerGlobal.instance.transform.position;

			mode = Mode.Drop;
			shootVector = (targetPos - transform.position).normalized;
			body.velocity = shootVector * dropSpeed;
		}
	}

	void updateDrop()
	{
		Vector3 diff = targetPos - transform.position;
		if (diff.magnitude <= dropSpeed * Time.fixedDeltaTime || Vector3.Dot(diff, shootVector) <= 0f)
		{
			land();
		}
	}

	void land()
	{
		transform.position = targetPos;
		createSpark(targetPos, Vector3.up, true);

		// Whatever stands where it lands is hit.
		Collider[] cols = Physics.OverlapSphere(targetPos, radius, ~0);
		for (int i = 0; i < cols.Length; i++)
		{
			Damageable dmg = cols[i].GetComponent<Damageable>();
			if (dmg && !dmg.IsInvul())
				applyDamage(dmg, targetPos + Vector3.up, cols[i].transform.position, damage, poiseDamage, damageType);
		}
		ScreenShake.ShakeXY(2f, 4f, 8);

		if (soundHitEventId != "")
			SoundEngine.Event(soundHitEventId, gameObject);

		alive = false;
		Destroy(gameObject);
	}

	protected override void maintainElevation()
	{
		// Rising and dropping move in height; only the chase keeps to the ground.
		if (mode == Mode.Chase)
			base.maintainElevation();
	}
}
