/*
 * Holds a simple flag that other code can set to queue an input and read or clear later.
 */
using UnityEngine;

public class BufferableInput : MonoBehaviour {
    protected bool buffered;

    public void Buffer() {
        buffered = true;
    }

    /// <summary>
    /// Virtual so subclasses can extend clearing, while the protected clearBuffer always just
    /// resets the flag.
    /// </summary>
    public virtual void ClearBuffer() {
        clearBuffer();
    }

    protected void clearBuffer() {
        buffered = false;
    }

    public bool IsBuffered() {

        return buffered;
    }

}
