/*
 * A damageable point that accepts only Fire damage. When told to, it lights its child particle
 * system and sets the linked GrandmaBoss on fire. ReceiveDamage only reports whether the damage is
 * accepted. FireInTheHole and FireOff start and stop the effect.
 */
using UnityEngine;

public class GrandmaFireDetector : Damageable
{
    public Vector3 normal;
    private ParticleSystem pSys;
    public GrandmaBoss grandmaReference;

    protected override void Start()
    {
        base.Start();
        pSys = GetComponentInChildren<ParticleSystem>();
    }

    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1)
    {
        if (type==DamageType.Fire)
        {
            return true;
        }
        return false;
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawLine(transform.position, transform.position + GetNormal());
    }

    public Vector3 GetNormal()
    {
        // Rotates the local normal into world space, e.g. (0,0,1) on an object yawed 90° becomes
        // (1,0,0).
        return transform.rotation * normal;
    }

    public void FireInTheHole()
    {
        pSys.Play();
        grandmaReference.SetOnFire();
    }

    public void FireOff()
    {
        pSys.Stop();
    }
}
