/*
 * Fires the callback with null when the pointer leaves this object's collider; no other object is
 * involved.
 */
using UnityEngine;

// Use this class when the user exits the area of the Collider that is attached to the game object. (to trigger the event)
public class AkTriggerMouseExit : AkTriggerBase
{
    // Callback function when exiting the attached Collider
    void OnMouseExit()
    {
        if (this.triggerDelegate != null)
        {
            triggerDelegate(null);
        }
    }
}
