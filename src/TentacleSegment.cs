/*
 * A hit proxy on a tentacle bone. Damage only marks the parent tentacle injured and reports the
 * hit as taken. The segment is not a homing target.
 */
using UnityEngine;

public class TentacleSegment : Damageable {
    public VineTentacle parentTentacle;
	
    protected override void Start() {
        base.Start();
        homingTarget = false;
    }

    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1f) {
        Debug.Log("HIT TENTACLE");
        parentTentacle.GetInjured();
        return true;
    }
}
