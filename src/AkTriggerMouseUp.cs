/*
 * Fires the callback with null when the mouse button is released after pressing on this collider.
 */
using UnityEngine;

// Use this class when the user releases the left mouse button after a click in the Collider that is attached to the game object. (to trigger the event)
public class AkTriggerMouseUp : AkTriggerBase
{
    void OnMouseUp()
    {
        if (this.triggerDelegate != null)
        {
            triggerDelegate(null);
        }
    }
}
