/*
 * Damage receiver that ignores the damage amount and knocks its object away from the damage origin
 * with bumpPower over bumpTime, always reporting the hit as accepted.
 */
using UnityEngine;

public class DamageableBump : Damageable
{
    public float bumpPower;
    public float bumpTime;
    private CharacterKnockBack knockBack;

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        knockBack = GetComponent<CharacterKnockBack>();
    }

    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1)
    {
        Vector3 dir = transform.position - originPos;
        knockBack.ApplyExternalVelocity(dir.normalized * bumpPower, bumpTime, null);
        return true;
    }
}
