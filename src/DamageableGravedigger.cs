/*
 * Forwards any bullet homing on the boss to AI_Gravedigger.TryBlock, and does nothing if that
 * component is missing.
 */
using UnityEngine;

public class DamageableGravedigger : DamageableCharacter
{
    private AI_Gravedigger master;
    protected override void Start(){
        base.Start();
        master = GetComponent<AI_Gravedigger>();
    }

	public override void IsBeingHomedOn(Bullet b){
        if(master){
            master.TryBlock(b);
        }
    }
}
