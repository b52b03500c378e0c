/*
 * Boosts melee and arrow damage by a stack count that grows on every hit and clears after a quiet
 * period.
 */
using UnityEngine;

public class Enchant_Beast : _Enchant
{
    public float damagePerStack = 0.1f;
    private int stacks;
    public int maxStacks = 5;
    public float maxTime = 5f;
    private float timer;

    private void Update() {
        if(timer > 0) {
            timer -= Time.deltaTime;
            if(timer <= 0) {
                stacks = 0;
                Debug.Log("Clear Stacks");
            }
        }
    }

    public override void ActiveAbility(Damageable origin, float damageValue) {
        addStack();
    }

    private void addStack() {
        Debug.Log("Add stack: " + stacks + " power: " + getDamageMulti());
        // Each hit restarts the countdown, so stacks clear maxTime seconds after the last hit;
        // with the defaults, three hits give 1 + 3 × 0.1 = 1.3 times damage, capped at 1.5.
        timer = maxTime;
        stacks++;
        if(stacks > maxStacks) {
            stacks = maxStacks;
        }
    }

    private float getDamageMulti() {
        return 1f + (stacks * damagePerStack);
    }

    public override float DamageModifier(float inputDamage) {
        return getDamageMulti() * inputDamage;
    }

    public override float ArrowDamageModifier(float inputDamage) {
        return getDamageMulti() * inputDamage;
    }
}
