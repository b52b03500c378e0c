/*
 * Multiplies melee and arrow damage by the same factor, e.g. 8 becomes 10 at the default 1.25.
 */
using UnityEngine;

public class Enchant_Fury : _Enchant
{
    public float damageMultiplier = 1.25f;

    public override float DamageModifier(float inputDamage) {
        return inputDamage * damageMultiplier;
    }

    public override float ArrowDamageModifier(float inputDamage) {
        return inputDamage * damageMultiplier;
    }
}
