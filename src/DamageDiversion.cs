/*
 * A Damageable that passes hits on instead of taking them. Damage and player trigger enter and
 * exit go to target. It reports invulnerable when target is missing or invulnerable.
 */
using UnityEngine;

public class DamageDiversion : Damageable {
	public Damageable target;

    protected override void Start()
    {
        base.Start();
		playDefaultEnemyKillSound=false;
    }

    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type=DamageType.Standard, float hitForce=1.0f)
    {
       // Returns true only when the damage is forwarded. A missing or invulnerable target leaves
       // the hit unapplied and returns false.
       if(target!=null&&!target.IsInvul()) {
		   Debug.Log("Hit");
			target.ReceiveDamage(dmg, poiseDmg, originPos, hitPos, type, hitForce);
			return true;
		}
		return false;
    }

    void OnCollisionEnter(Collision collision) {
		Debug.Log("Collision: "+collision.transform.tag);
		collision.transform.CompareTag("Player");
    }

    void OnTriggerEnter(Collider other) {
		if(other.CompareTag("Player")) {
			if(target) {
				target.HandleCollision(other, this);
			}
        }
    }

    void OnTriggerExit(Collider other) {
		if(other.CompareTag("Player")) {
			if(target) {
        		target.HandleTriggerExit(other, this);
			}
        }
    }

	public override bool IsInvul()
    {
		return target==null||target.IsInvul();
    }
}
