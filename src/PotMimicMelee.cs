/*
 * The melee pot mimic: a grunt that sits still as a pot, blind to the player, until something
 * outside (a BigPotActivator) engages it; from then on it fights as a grunt and always knows where
 * the player is.
 */
using UnityEngine;

public class PotMimicMelee : AI_Grunt
{
    bool awake;

    protected override void FixedUpdate()
    {
        if (awake)
            base.FixedUpdate();
    }

    public void ExternalEngage()
    {
        awake = true;
        SetAlwaysKnowWherePlayerIs(true);
        EngageCombat();
        BecomeHostile();
    }
}
