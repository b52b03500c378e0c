/*
 * Arrow that, after base impact handling, tells its ArrowLinkedShot master of the impact when one
 * is set.
 */
using UnityEngine;

public class LinkedArrow : ArrowBullet {
    private ArrowLinkedShot master;

    public void SetMaster(ArrowLinkedShot m){
        master = m;
    }
    protected override void destroySelf(Collision col)
	{
		base.destroySelf(col);
        if(master){
            master.Impact();
        }
	}
}
