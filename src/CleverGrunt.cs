/*
 * Acts as a lock shaped like a trapped grunt. Unlocking swaps the trapped text for the free text
 * and plays the get-up animation, while forced opening or keys that are already unlocked simply
 * hide it.
 */
using UnityEngine;

public class CleverGrunt : BaseLock
{
    public GameObject textTrapped;
    public GameObject textFree;
    private Animator anim;

    protected override void Start()
    {
        base.Start();
        anim = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        if (KeysAreUnlocked())
        {
            gameObject.SetActive(false);
        }
    }

    protected override void forceOpen()
    {
        base.forceOpen();
        gameObject.SetActive(false);
    }

    protected override void doUnlock()
    {
        base.doUnlock();
        textTrapped.SetActive(false);
        textFree.SetActive(true);
        if (anim)
        {
            anim.SetTrigger("getup");
        }
    }
}
