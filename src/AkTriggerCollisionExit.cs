/*
 * Fires the callback with the other object when a physical collision ends; trigger-volume exits do
 * not fire it.
 */
using UnityEngine;

public class AkTriggerCollisionExit : AkTriggerBase
{
    public GameObject triggerObject = null;

    private void OnCollisionExit(Collision in_other)
    {
        if (this.triggerDelegate != null)
        {
            if (triggerObject == null || triggerObject == in_other.gameObject)
            {
                this.triggerDelegate(in_other.gameObject);
            }
        }
    }
}
