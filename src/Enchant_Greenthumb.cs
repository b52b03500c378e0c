/*
 * Always asks the controller to force plant growth.
 */
using UnityEngine;

public class Enchant_Greenthumb : _Enchant
{
    public override bool ForcePlantGrow() {
        return true;
    }
}
