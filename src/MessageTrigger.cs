/*
 * When this lock unlocks, it sends the named message to the target GameObject.
 */
using UnityEngine;

public class MessageTrigger : BaseLock
{
    public GameObject target;
    public string message;

    protected override void doUnlock()
    {
        base.doUnlock();

        target.SendMessage(message);
    }
}
