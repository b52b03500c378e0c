/*
 * Grants immunity to one damage type; with knockdown turned off, it also blocks knockdown from
 * that type, while other types still knock the player down.
 */
using UnityEngine;

public class Enchant_Immunity : _Enchant
{
    public Damageable.DamageType immuneTo;
    public bool knockdown = true;

    public override bool ImmuneTo(Damageable.DamageType dmgType) {
        return dmgType == immuneTo;
    }

    public override bool CanGetKnockedOver(Damageable.DamageType type) {
        if(knockdown) {
            return true;
        } else {
            return !ImmuneTo(type);
        }
    }
}
