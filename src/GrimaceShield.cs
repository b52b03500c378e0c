/*
 * Breakable shield piece: each hit runs the base damage handling, then applyHealthChange with the
 * same damage. EmitRubble bursts 5 to 9 particles, as the integer Range excludes 10.
 */
using UnityEngine;

public class GrimaceShield : DamageableCharacter
{
	ParticleSystem shieldRubble;

	protected override void Start()
	{
		base.Start();
		shieldRubble = GetComponentInChildren<ParticleSystem>();
	}

	public override bool ReceiveDamage(
									float dmg,
		float poiseDmg,
		Vector3 originPos,
		Vector3 hitPos,
		DamageType type = DamageType.Standard,
		float hitForce = 1f)
	{
		base.ReceiveDamage(dmg, poiseDmg, originPos, hitPos, type, hitForce);
		applyHealthChange(dmg);

		return true;
	}

	public void EmitRubble()
	{
		shieldRubble.Emit(Random.Range(5, 10));
	}
}
