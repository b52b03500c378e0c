/*
 * Marks an enemy as fighting the player. Engage registers it with CombatControl, which plays the
 * battle music while anyone is registered; Disengage takes it out again, as does its death or the
 * enemy being disabled or destroyed.
 */
using UnityEngine;

public class CombatEngager : MonoBehaviour {
    bool inCombat;
    Damageable damageable;

    void Awake() {
        damageable = GetComponent<Damageable>();
    }

    void Update() {
        // A dead enemy stops counting as a fighter even if its brain never disengaged.
        if(inCombat && damageable && !damageable.IsAlive()) {
            Disengage();
        }
    }

    void OnDisable() {
        Disengage();
    }

    public void Engage() {
        if(!inCombat) {
            inCombat = true;
            if(CombatControl.instance) {
                CombatControl.instance.EnterCombat(this);
            }
        }
    }

    public void Disengage() {
        if(inCombat) {
            inCombat = false;
            if(CombatControl.instance) {
                CombatControl.instance.LeaveCombat(this);
            }
        }
    }

    public bool IsInCombat() {
        return inCombat;
    }
}
