/*
 * Fires the callback with null when the pointer first moves over this object's collider.
 */
using UnityEngine;

// Use this class when the user enters the area of the Collider that is attached to the game object. (to trigger the event)
public class AkTriggerMouseEnter : AkTriggerBase
{
    void OnMouseEnter()
    {
        if (this.triggerDelegate != null)
        {
            triggerDelegate(null);
        }
    }
}
