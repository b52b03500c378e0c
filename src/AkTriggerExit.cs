/*
 * Fires the callback with the other object when it leaves this object's trigger volume.
 */
using UnityEngine;

// Use this class to trigger an event when the game object exit a specific area of the game.
public class AkTriggerExit : AkTriggerBase
{
    public GameObject triggerObject = null;

    private void OnTriggerExit(Collider other)
    {
        if (this.triggerDelegate != null)
        {
            // Same filter as on entry: null accepts anything, else only the exact object.
            if (triggerObject == null ||
                (other && triggerObject == other.gameObject))
            {
                this.triggerDelegate(other.gameObject);
            }
        }
    }
}
