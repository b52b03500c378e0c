/*
 * Plays a sound event and optionally sets a sound state when the player enters or is found inside
 * the trigger, or when the BaseLock unlocks unless collisionOnly is set. Trigger callbacks require
 * the lock to be unlocked and the sound engine initialised. With onlyOnce, triggerEvent latches
 * triggered so later entries are ignored. forcePlayOnLoad plays the event at Start, or on the
 * first LateUpdate once the engine and Globals are ready. colliderCount tracks player overlaps so
 * several colliders fire the event only once.
 */
using UnityEngine;

public class SoundEventTrigger : BaseLock
{
    public string id;
    public string stateId;
    public string setStateTo;
    public bool forcePlayOnLoad = false;
    /// <summary>
    /// Keeps the on-load event to a single play even though both Start and LateUpdate try it.
    /// </summary>
    bool didPlayOnLoad = false;
    bool triggered = false;
    public bool onlyOnce = true;
    public bool collisionOnly = false;
    public bool resetOnlyOnceOnDisable = false;
    int colliderCount = 0;
    bool stayTriggered = false;

    protected override void Start()
    {
        base.Start();

        if (forcePlayOnLoad && SoundEngine.AkIsInitialised() && Globals.instance != null)
        {
            didPlayOnLoad = true;

            if (id != "")
                SoundEngine.Event(id, Globals.instance.gameObject);
        }
    }

    void OnDisable()
    {
        // Disabling resets the overlap count, so re-enabling behaves as if the player were
        // outside.
        colliderCount = 0;

        if (resetOnlyOnceOnDisable)
        {
            triggered = false;
        }
    }

    void LateUpdate()
    {
        if (forcePlayOnLoad && !didPlayOnLoad && SoundEngine.AkIsInitialised() && Globals.instance != null)
        {
            didPlayOnLoad = true;

            if (id != "")
                SoundEngine.Event(id, Globals.instance.gameObject);
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("Player"))
        {
            Debug.Log("Sound Event Enter: " + col.name + " IsUnlocked: " + IsUnlocked() + " triggered: " + triggered + " wwiseok?: " + SoundEngine.IsInitialised());
            if (IsUnlocked() && triggered == false && SoundEngine.IsInitialised())
            {
                Debug.Log("Enter - colliderCount: " + colliderCount);
                // Only the first counted player collider fires; later ones just raise the count,
                // and nothing is counted while the guard fails.
                if (colliderCount <= 0)
                {
                    Debug.Log("SOUND AREA: ENTER" + " (" + id + ")");
                    triggerEvent();
                }
                colliderCount++;
            }
        }
    }

    void OnTriggerStay(Collider col)
    {
        if (IsUnlocked() && triggered == false && SoundEngine.IsInitialised())
        {
            if (col.CompareTag("Player"))
            {
                // Covers a player who is already inside when the trigger becomes unlocked, since
                // no enter callback comes; raising the count stops the enter path from firing
                // again.
                if (colliderCount <= 0)
                {
                    colliderCount++;
                    stayTriggered = true;
                    Debug.Log("SOUND AREA: INSIDE" + " (" + id + ")");
                    triggerEvent();
                }
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // Exits can outnumber counted entries because entries are counted only while the guard
            // passes, so the count is clamped back to 0 below.
            colliderCount--;

            if (colliderCount <= 0 || stayTriggered)
            {
                if (colliderCount <= 0)
                {
                    stayTriggered = false;
                    colliderCount = 0;
                }
            }
        }
    }

    protected override void doUnlock()
    {
        base.doUnlock();

        // On unlock the event fires at once, whatever the player's position or the triggered flag.
        if (!collisionOnly)
        {
            Debug.Log("Sound Event Triggered: " + id + " obj: " + this.name);
            Trigger();
        }
    }

    void triggerEvent()
    {
        Debug.Log("TRIGGER - Sound Event: " + id + " fromObj: " + this.name);

        // With onlyOnce off, every qualifying entry replays the event.
        if (onlyOnce)
            triggered = true;

        if (id != "")
        {
            SoundEngine.Event(id);
        }

        // stateId is used only when setStateTo is non-empty.
        if (setStateTo != "")
        {
            SoundEngine.SetState(stateId, setStateTo);
        }
    }

    public void Trigger()
    {
        triggerEvent();
    }
}
