/*
 * Fires the callback with the other object when it enters this object's trigger volume.
 */
using UnityEngine;

// Use this class to trigger an event when the game object enters a specific area of the game.
public class AkTriggerEnter : AkTriggerBase
{
    public GameObject triggerObject = null;

    private void OnTriggerEnter(Collider other)
    {
        if (this.triggerDelegate != null)
        {
            // With a filter set, a destroyed or missing collider never matches.
            if (triggerObject == null ||
                       (other && triggerObject == other.gameObject))
            {
                this.triggerDelegate(other.gameObject);
            }
        }
    }
}
