using UnityEngine;

public class Enchant_Shadow : _Enchant
{
    public float enemyVisionDistMultiplier = 0.5f;

    public override float EnemyVisionDistanceModifier(float inDist) {
        return inDist * enemyVisionDistMultiplier;
    }
}
