/*
 * A small paper crow the OldCrowBoss releases while it screams. It flies out along its spawn
 * direction, then swoops at the player; a single hit tears it, and touching the player hurts the
 * player and tears it too. Its master is told of every crow that goes.
 */
using UnityEngine;

public class TinyCrow : Damageable
{
	public float speed = 12f;
	public float turnSpeed = 2f;
	public float hitRadius = 1f;

	OldCrowBoss master;
	Vector3 velocity;
	bool dead;

	public void Spawn(Vector3 dir, OldCrowBoss boss)
	{
		master = boss;
		velocity = dir.normalized * speed;
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();

		if (dead || !PlayerGlobal.instance)
			return;

		if (master != null && !master.IsAlive())
		{
			die();
			return;
		}

		Vector3 toPlayer = PlayerGlobal.instance.transform.position + Vector3.up - transform.position;
		velocity = Vector3.Lerp(velocity, toPlayer.normalized * speed, turnSpeed * Time.fixedDeltaTime);
		transform.position += velocity * Time.fixedDeltaTime;

		if (velocity.magnitude > 0.1f)
			transform.rotation = Quaternion.LookRotation(velocity);

		if (toPlayer.magnitude < hitRadius)
		{
			Damageable player = PlayerGlobal.instance.GetComponent<Damageable>();
			if (player && !player.IsInvul())
				player.ReceiveDamage(1f, 0.5f, transform.position, PlayerGlobal.instance.transform.position);

			die();
		}
	}

	public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1.0f)
	{
		if (dead || !CanGetHitByDamageType(type))
			return false;

		if (!base.ReceiveDamage(dmg, poiseDmg, originPos, hitPos, type, hitForce))
			return false;

		die();
		return true;
	}

	void die()
	{
		dead = true;
		currentHealth = 0f;

		if (master)
			master.KillTinyCrow();

		Destroy(gameObject);
	}
}
