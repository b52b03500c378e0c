/*
 * Fires the callback with null whenever this component or its object is disabled.
 */
using UnityEngine;

public class AkTriggerDisable : AkTriggerBase
{
    private void OnDisable()
    {
        if (this.triggerDelegate != null)
        {
            triggerDelegate(null);
        }
    }
}
