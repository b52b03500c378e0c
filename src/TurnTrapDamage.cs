/*
 * Deals 3 standard damage on each collision contact step while switched on by TurnTrap, skipping
 * any Damageable tagged "Bumper".
 */
using UnityEngine;

public class TurnTrapDamage : MonoBehaviour {
    bool on;

    public void SetState(bool s) {
        on = s;
    }

    void OnCollisionEnter(Collision collision) {
        if(on) {
            Damageable dam = collision.gameObject.GetComponent<Damageable>();
            if(dam && dam.tag != "Bumper") {
                // Damage is taken from the first contact point; because OnCollisionStay repeats
                // this, a body pinned against the trap is hit on every physics step.
                dam.ReceiveDamage(3, 3, collision.contacts[0].point, dam.transform.position, Damageable.DamageType.Standard, 1);
            }
        }
    }

    void OnCollisionStay(Collision collision) {
        if(on) {
            Damageable dam = collision.gameObject.GetComponent<Damageable>();
            if(dam && dam.tag != "Bumper") {
                dam.ReceiveDamage(3, 3, collision.contacts[0].point, dam.transform.position, Damageable.DamageType.Standard, 1);
            }
        }
    }
}
