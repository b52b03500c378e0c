/*
 * Blocks buffered input for a set time and replays the last blocked input afterwards. Callers ask
 * Locked with their BufferableInput, and the last one turned away gets Buffer called once Update
 * counts the timer to zero.
 */
using UnityEngine;

public class InputLock : MonoBehaviour
{
    private float startTime;

    private float timer;

    private BufferableInput lastScript;

    public bool Locked(BufferableInput inputScript = null)
    {
        bool result = (timer > 0);
        if(result && inputScript != null)
        {
            lastScript = inputScript;
        }
        return result;
    }

    public float GetLockCompletionPercent()
    {
        // Share of the lock already elapsed; e.g. Lock(0.5) with 0.2 s gone gives 1 - 0.3/0.5 =
        // 0.4.
        float result = (startTime > 0) ? (1 - (timer / startTime)) : 1;

        return result;
    }

    public void Lock(float t)
    {
        timer = startTime = t;
    }

    public bool IsLocked()
    {
        return (timer > 0);
    }

    /// <summary>
    /// Zeroing the timer directly skips finish, so lastScript stays set until a later lock expires
    /// or ClearBuffer runs.
    /// </summary>
    public void Unlock()
    {
        startTime = 0;
        timer = 0;
    }

    private void Update()
    {
        if(timer > 0)
        {
            timer -= Time.deltaTime;
            if(timer <= 0)
            {
                finish();
            }
        }
    }

    private void finish()
    {
        if (lastScript)
        {
            lastScript.Buffer();
        }
        lastScript = null;
    }

    public void ClearBuffer()
    {
        lastScript = null;
    }
}
