/*
 * Splits incoming damage between the shield and the body of AI_GrimaceKnight. Hits from ahead,
 * plus all projectile and fire hits, add to shield stamina while the knight is defending; anything
 * else goes to base damage. Stamina over maxShieldStamina breaks the guard, damages the child
 * GrimaceShield and resets to zero. Update drains it after a one-second pause and sends the used
 * fraction to the animator and the shield crack value.
 */
using UnityEngine;

public class DamageableGrimaceKnight : DamageSingle
{
	public float maxShieldStamina = 2.5f;
	public float recoverTime;

	float shieldStamina;
	float recoverPauseTimer = 0f;

	AI_GrimaceKnight knight;
	public SkinnedMeshRenderer[] meshes;
	public SkinnedMeshRenderer[] shieldMeshes;

	float crackAmount;
	GrimaceShield shields;

	protected override void Start()
	{
		knight = GetComponent<AI_GrimaceKnight>();
		base.Start();
		shields = GetComponentInChildren<GrimaceShield>();
	}

	public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1f)
	{
		// Invulnerability only blocks hits above 0.5 damage; explosions use their own
		// invulnerability check.
		if (type == DamageType.Explosion)
		{
			if (IsInvulExp() && dmg > 0.5f) return false;
		}
		else
		{
			if (IsInvul() && dmg > 0.5f) return false;
		}

		Vector3 dir = (originPos - transform.position).normalized;
		// dot above 0.7 means the origin is within about 45.6° of forward.
		float dot = Vector3.Dot(dir, transform.forward);

		// Bullets are evil
		if (dot > 0.7f || type == DamageType.Projectile || type == DamageType.Fire)
		{
			if (knight.IsDefending())
			{
				activateInvulFrames(type);

				// With max 2.5, three hits of 1 give 1, 2, then 3, which breaks the guard and
				// resets to 0.
				shieldStamina += dmg;
				recoverPauseTimer = 1f;
				if (shieldStamina > maxShieldStamina)
				{
					knight.BreakDefence();
					shieldStamina = 0f;
					SoundEngine.Event("GrimaceShieldBreak", gameObject);
					if (shields)
					{
						shields.ReceiveDamage(1, 1, transform.position, transform.position);
					}
				}
				else
				{
					SoundEngine.Event("GrimaceShieldDamage", gameObject);
				}

				if (shields)
				{
					shields.EmitRubble();
				}
			}
			else
			{
				base.ReceiveDamage(dmg, poiseDmg, originPos, hitPos, type, hitForce);
			}
		}
		else
		{
			base.ReceiveDamage(dmg, poiseDmg, originPos, hitPos, type, hitForce);
		}
		// Reports the hit as taken even when the shield absorbed it.
		return true;
	}

	protected override void Update()
	{
		base.Update();

		if (recoverPauseTimer > 0f)
		{
			recoverPauseTimer -= Time.deltaTime;
		}
		if (recoverPauseTimer <= 0f)
		{
			if (shieldStamina > 0f)
			{
				// A full bar drains in recoverTime seconds.
				shieldStamina -= Time.deltaTime / recoverTime * maxShieldStamina;
			}
			if (shieldStamina <= 0f)
			{
				shieldStamina = 0f;
			}
		}

		knight.SetShieldStamina(shieldStamina / maxShieldStamina);

		// Clamped to 0–1 for the crack shader value.
		float c = shieldStamina / maxShieldStamina;
		if (c < 0f) c = 0f;
		if (c > 1f) c = 1f;
		setShieldCrackAmount(c);
	}

	public override void Die()
	{
		Debug.Log("DIE");
		GameTools.WaitFrames(3);
		ScreenShake.ShakeXY(15f, 15f, 8, 0f);
		onDeathActions();
		knight.Die();
	}

	protected override void setCrackAmount(float c)
	{
		// Reuses the inherited propertyBlock to write _Cracked on each assigned body mesh.
		if (meshes != null && propertyBlock != null)
			for (int i = 0; i < meshes.Length; i++)
			{
				if (meshes[i])
				{
					meshes[i].GetPropertyBlock(propertyBlock);
					propertyBlock.SetFloat("_Cracked", c);
					meshes[i].SetPropertyBlock(propertyBlock);
				}
			}
	}

	void setShieldCrackAmount(float c)
	{
		if (shieldMeshes != null && propertyBlock != null)
			for (int i = 0; i < shieldMeshes.Length; i++)
			{
				if (shieldMeshes[i])
				{
					shieldMeshes[i].GetPropertyBlock(propertyBlock);
					propertyBlock.SetFloat("_Cracked", c);
					shieldMeshes[i].SetPropertyBlock(propertyBlock);
				}
			}
	}
}
