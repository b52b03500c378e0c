/*
 * Fires the callback with null when the mouse is pressed over this object's collider.
 */
using UnityEngine;

// Use this class when the user clicks on the Collider attached to the game object. (to trigger the event)
public class AkTriggerMouseDown : AkTriggerBase
{
    void OnMouseDown()
    {
        if (this.triggerDelegate != null)
        {
            triggerDelegate(null);
        }
    }
}
