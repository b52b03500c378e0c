/*
 * Fires the callback with the other object when a physical collision or a trigger overlap begins.
 */
using UnityEngine;

// Use this class to trigger an event when the game object enters into contact with another listenter.
public class AkTriggerCollisionEnter : AkTriggerBase
{
    /// <summary>
    /// When null, any object fires the callback; otherwise only this exact object does.
    /// </summary>
    public GameObject triggerObject = null;

    private void OnCollisionEnter(Collision in_other)
    {
        if (this.triggerDelegate != null)
        {
            if (triggerObject == null || triggerObject == in_other.gameObject)
            {
                this.triggerDelegate(in_other.gameObject);
            }
        }
    }

    /// <summary>
    /// Also reacts to trigger colliders, which never raise OnCollisionEnter.
    /// </summary>
    private void OnTriggerEnter(Collider in_other)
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
