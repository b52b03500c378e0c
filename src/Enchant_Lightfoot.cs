/*
 * Always answers true to the controller's Lightfoot query.
 */
using UnityEngine;

public class Enchant_Lightfoot : _Enchant
{
    public override bool Lightfoot() {
        return true;
    }
}
