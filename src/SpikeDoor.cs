/*
 * Spikes rise once lockTrigger is unlocked, or at once if there is none, and drop for good after
 * unlockTrigger has stayed unlocked for unlockTime seconds. FixedUpdate decides the locked state,
 * Update animates the spikes between unlockedPoints and their authored positions through lockCurve
 * using lockTween, and the box collider blocks passage only while locked. completed stops the door
 * from locking again.
 */
using UnityEngine;

public class SpikeDoor : MonoBehaviour
{
    public BaseKey lockTrigger;
    public BaseKey unlockTrigger;
    bool isLocked;
    public Transform[] spikes;

    Vector3[] lockedPoints;
    public Vector3[] unlockedPoints;

    protected float lockTween;

    public float lockTime = 0.5f;

    public AnimationCurve lockCurve;

    BoxCollider boxCollider;

    bool completed;

    float unlockTimer;
    public float unlockTime;

    void Start()
    {
        boxCollider = GetComponent<BoxCollider>();
        boxCollider.enabled = false;

        // Authored spike positions are the raised positions; unlockedPoints needs at least as many
        // entries as spikes.
        lockedPoints = new Vector3[spikes.Length];

        for (int i = 0; i < spikes.Length; i++)
        {
            lockedPoints[i] = spikes[i].localPosition;
        }

        if (isLocked == false)
        {
            if(lockTrigger == null || lockTrigger.IsUnlocked())
            {
                // An already-open lock trigger at load locks the door silently, so no raise sound
                // plays.
                if(!completed)
                    lockDown(true);
            }
        }

        // If the unlock trigger is already unlocked, the door starts finished and lowered;
        // otherwise the spikes snap up.
        if (unlockTrigger != null && unlockTrigger.IsUnlocked(true))
        {
            isLocked = false;
            boxCollider.enabled = false;
            completed = true;
            unlockTimer = unlockTime;
            lockTween = 0;
            updateNormal();
        }
        else
        {
            lockTween = 1;
            updateNormal();
        }

        if(lockTrigger != null)
        {
            // With a lock trigger the spikes start lowered, so the raise animates once locking
            // begins.
            lockTween = 0;
            updateNormal();
        }
    }

    void FixedUpdate()
    {
        if(isLocked == false)
        {
            if ((lockTrigger == null || lockTrigger.IsUnlocked()) && !completed)
            {
                lockDown();
            }
        }
        else if(unlockTrigger)
        {
            if (unlockTrigger.IsUnlocked())
            {
                // unlockTimer only advances while the trigger reports unlocked and pauses at other
                // times.
                if (unlockTimer < unlockTime)
                {
                    unlockTimer += Time.fixedDeltaTime;
                }
                else
                {
                    endLockDown();
                }
            }
        }
    }

    void Update()
    {
        if (isLocked == false)
        {
            updateNormal();
        }
        else
        {
            updateLockdown();
        }
    }

    protected virtual void lockDown(bool silent = false)
    {
        isLocked = true;
        boxCollider.enabled = true;

        // silent only skips the sound event; locking still happens.
        if (!silent)
        {
            SoundEngine.Event("SpikeDoorRaise", this.gameObject);
        }
    }

    protected virtual void endLockDown()
    {
        isLocked = false;
        boxCollider.enabled = false;
        completed = true;

        SoundEngine.Event("SpikeDoorDrop", this.gameObject);
    }

    protected virtual void updateLockdown()
    {
        if (lockTween < 1)
        {
            // lockTween rises by 1/lockTime per second, e.g. lockTime 0.5 raises the spikes in
            // half a second.
            lockTween += Time.deltaTime / lockTime;
        }

        for (int i = 0; i < spikes.Length; i++)
        {
            // A curve value of 0 gives unlockedPoints and 1 gives the authored raised positions.
            spikes[i].localPosition = Vector3.Lerp(unlockedPoints[i], lockedPoints[i], lockCurve.Evaluate(lockTween));
        }
    }

    protected virtual void updateNormal()
    {
        if (lockTween > 0)
        {
            lockTween -= Time.deltaTime / lockTime;
        }

        for (int i = 0; i < spikes.Length; i++)
        {
            spikes[i].localPosition = Vector3.Lerp(unlockedPoints[i], lockedPoints[i], lockCurve.Evaluate(lockTween));
        }
    }
}
