using UnityEngine;

public class Enchant_Might : _Enchant
{
    public override bool CanGetKnockedOver(Damageable.DamageType type) {
        return false;
    }
}
