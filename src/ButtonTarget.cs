/// <summary>
/// Use this to extend/pull misc puzzle components into a joint root object with the button prompt
/// </summary>
using UnityEngine;

public class ButtonTarget : MonoBehaviour
{
    /// <summary>
    /// Set by Trigger and cleared by Reset; ButtonPromptArea polls IsTriggered to skip re-firing
    /// and to decide when to re-arm.
    /// </summary>
    protected bool triggered;

    public virtual void Trigger()
    {
        triggered = true;
    }

    public virtual void Reset()
    {
        triggered = false;
    }

    public bool IsTriggered()
    {
        return triggered;
    }

    public virtual bool IsCompleted()
    {
        return false;
    }
}
