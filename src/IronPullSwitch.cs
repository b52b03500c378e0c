/*
 * A lever that becomes usable once its own lock opens. FixedUpdate watches the lock and calls
 * SetPrepped, which plays the prep animation and enables the prompt area and shine. Pulling a
 * prepped lever plays the pull animation and unlocks the lever's key unlockDelay seconds later. If
 * the key was already unlocked at Start, the lever goes straight to its pulled state with its
 * prompt hidden.
 */
using UnityEngine;

public class IronPullSwitch : ButtonTarget
{
    Animator anim;
    bool prepped;
    BaseLock lockComponent;
    BaseKey keyComponent;
    ButtonPromptArea area;
    public float unlockDelay = 1;
    float delay;
    Shine shineScript;

    public bool targetHasLock = true;
    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animator>();

        lockComponent = GetComponent<BaseLock>();
        keyComponent = GetComponent<BaseKey>();
        area = GetComponentInChildren<ButtonPromptArea>();
        shineScript = GetComponent<Shine>();
        // The shine stays off until SetPrepped turns it on.
        shineScript.enabled = false;

        if (lockComponent.IsLocked())
        {
            area.enabled = false;
        }

        if (keyComponent && keyComponent.IsUnlocked())
        {
            shineScript.Stop();
            anim.SetTrigger("pull");
            area.gameObject.SetActive(false);
            shineScript.enabled = false;
            prepped = true;
        }
    }

    public override void Trigger()
    {
        // Triggers that arrive before the lever is prepped are ignored.
        if (prepped)
        {
            base.Trigger();
            anim.SetTrigger("pull");
            delay = unlockDelay;
            shineScript.Stop();
            // targetHasLock only chooses which lever sound plays.
            if (targetHasLock)
            {
                SoundEngine.Event("IronGateLockLever", gameObject);
            }
            else
            {
                SoundEngine.Event("IronGateLever", gameObject);
            }
        }
    }

    private void FixedUpdate()
    {
        if (!prepped)
        {
            if (lockComponent.IsUnlocked ())
            {
                SetPrepped();
            }
        }

        if (delay > 0)
        {
            delay -= Time.fixedDeltaTime;
            if (delay <= 0)
            {
                // The key unlocks unlockDelay seconds after the pull, not at the moment of the
                // pull.
                keyComponent.Unlock();
                shineScript.Stop();
            }
        }
    }

    public void SetPrepped()
    {
        anim.SetTrigger("prep");
        prepped = true;
        area.enabled = true;
        shineScript.enabled = true;
    }

    /// <summary>
    /// True during the countdown between the pull and the key unlock.
    /// </summary>
    public bool IsPreppingToPop()
    {
        return delay > 0;
    }
}
