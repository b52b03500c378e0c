/*
 * Multiplies bomb damage, e.g. 40 becomes 60 at the default 1.5.
 */
using UnityEngine;

public class Enchant_Demolition : _Enchant
{
    public float bombDamageMultiplier = 1.5f;

    public override float BombDamageModifier(float inputDamage) {
        return inputDamage * bombDamageMultiplier;
    }
}
