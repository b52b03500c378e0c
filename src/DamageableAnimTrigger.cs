/*
 * Damageable that, when the base damage handling reports a hit, fires animTrigger on anim and
 * disables its own collider.
 */
using UnityEngine;

public class DamageableAnimTrigger : DamageableCharacter
{
    public Animator anim;
    public string animTrigger;

	Collider thisCollider;

	protected override void Start()
	{
		base.Start();
		thisCollider = GetComponent<Collider>();
	}

	public override bool ReceiveDamage(
            float dmg, 
            float poiseDmg, 
            Vector3 originPos, 
            Vector3 hitPos, 
            DamageType type = DamageType.Standard,
            float hitForce = 1)
	{
        // The base result is returned unchanged; only a true result triggers the animation.
        if (base.ReceiveDamage(dmg, poiseDmg, originPos, hitPos, type, hitForce))
        {
            if(anim)
            {
                anim.SetTrigger(animTrigger);
            }
            if(thisCollider)
            {
                thisCollider.enabled = false;
            }
            return true;
        }
        return false;
	}
}
