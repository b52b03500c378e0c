/*
 * One of the pots the PotParty ghost hides in and shuffles. It can only be smashed while the party
 * allows it, and tells the party which pot was smashed.
 */
using UnityEngine;

public class PartyPot : Pot
{
	PotParty party;

	protected override void Start()
	{
		base.Start();
		party = GetComponentInParent<PotParty>();
	}

	public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1.0f)
	{
		if (party && !party.CanSmash())
			return false;

		return base.ReceiveDamage(dmg, poiseDmg, originPos, hitPos, type, hitForce);
	}

	protected override void smashedPot()
	{
		base.smashedPot();

		if (party)
			party.Smashed(this);
	}

	// The shuffle moved the pot; it heals back to where it now stands.
	public void UpdateStartPos()
	{
		startPos = transform.position;
		startRot = transform.rotation;
	}
}
