using UnityEngine;

public class Enchant_Swiftness : _Enchant
{
    public float speedModifier = 1.1f;

    public override float MovementSpeedModifier(float inputSpeed) {
        return inputSpeed * speedModifier;
    }
}
