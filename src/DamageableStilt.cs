/*
 * Breaks the linked grunt's stilt on this side after the base death handling runs.
 */
using UnityEngine;

public class DamageableStilt : DamageableCharacter
{
    public AI_StiltGrunt stiltMaster;
    public bool right;

    public override void Die()
    {
        base.Die();
        stiltMaster.BreakStilt(right);
    }
}
