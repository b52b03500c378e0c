/*
 * A gate lock that plays "unlock" with a sound when it opens, or jumps to the "unlocked" state at
 * Start if its keys already are.
 */
using UnityEngine;

public class IronGate_Forest : BaseLock
{
    Animator anim;
    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        anim = GetComponent<Animator>();
        // Keeps the open pose if the object is disabled and enabled again.
        anim.keepAnimatorControllerStateOnDisable = true;
        if(KeysAreUnlocked())
        {
            anim.Play("unlocked");
        }
    }

    protected override void doUnlock()
    {
        base.doUnlock();
        anim.Play("unlock");
        SoundEngine.Event("ForestIronGateOpen",gameObject);
    }
}
