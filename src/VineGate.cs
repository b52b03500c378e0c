/*
 * Animates a vine gate driven by a BaseLock. A BoxCollider blocks passage while locked. On unlock
 * the collider turns off and the vines open in a staggered wave, last child first. Per-vine
 * countdowns in delays are built in Start and used up in Update. doLock and doUnlock act only on
 * vines whose countdown has finished, and forceOpen skips the wave. box.enabled stands in as the
 * gate's closed state throughout.
 */
using UnityEngine;

public class VineGate : BaseLock
{
    Animator[] anim;

    BoxCollider box;

    public float vineDelay = 0.25f;

    float[] delays;

    protected override void Start()
    {
        base.Start();
        anim = GetComponentsInChildren<Animator>();
        delays = new float[anim.Length];

        for(int i = 0; i < delays.Length; i++)
        {
            // Keeping the controller state when disabled means open vines stay open after the gate
            // is toggled off and on.
            anim[i].keepAnimatorControllerStateOnDisable = true;
        }

        box = GetComponent<BoxCollider>();
        float timer = 0;
        // Example: 3 vines with a vineDelay of 0.25 get delays of [0.5, 0.25, 0], so the last vine
        // opens first and the first vine opens last.
        for (int i = delays.Length - 1; i >= 0; i--)
        {
            delays[i] = timer;
            timer += vineDelay;
        }

        // If the keys are already unlocked at load, the gate opens at once with no wave.
        if(KeysAreUnlocked())
        {
            forceOpen();
        }

        Debug.Log("VINE GATE UNLOCKED?: " + KeysAreUnlocked());
        for (int i = 0; i < key.Length; i++)
        {
            Debug.Log(" - key: " + key[i].name);
        }
    }

    protected override void forceOpen()
    {
        // This only acts on a closed gate, and it zeroes every delay so Update has nothing left to
        // stagger.
        if (box.enabled)
        {
            for (int i = 0; i < delays.Length; i++)
            {
                delays[i] = 0;
                anim[i].Play("Gate_Open");
                anim[i].SetBool("gate_open", true);
            }
            box.enabled = false;
        }
    }

    private void OnEnable()
    {
        if(IsUnlocked())
        {
            for (int i = 0; i < delays.Length; i++)
            {
                anim[i].SetBool("gate_open", true);
            }
          
        }
    }

    protected override void Update()
    {
        base.Update();
        // Countdowns advance only while the gate is open. A relock freezes any vine still waiting.
        if (!box.enabled)
        {
            for (int i = 0; i < delays.Length; i++)
            {
                if (delays[i] > 0)
                {
                    delays[i] -= Time.deltaTime;
                    // A vine opens when its countdown crosses zero. Delays are never refilled, so
                    // after the first wave a later unlock opens every vine at once.
                    if (delays[i] <= 0)
                    {
                        anim[i].SetBool("gate_open", true);
                    }
                }
            }
        }
    }

    protected override void doLock()
    {
        base.doLock();
        // box is fetched again and null-checked, so this path does not depend on Start having
        // assigned it.
        box = GetComponent<BoxCollider>();
        if (box != null &&!box.enabled)
        {
            for (int i = 0; i < delays.Length; i++)
            {
                // Vines still waiting on a countdown are left alone, since their animator was
                // never opened.
                if (delays[i] <= 0)
                {
                    anim[i].SetBool("gate_open", false);
                }
            }
            box.enabled = true;
        }
    }

    protected override void doUnlock()
    {
        base.doUnlock();
        if (box.enabled)
        {
            for (int i = 0; i < delays.Length; i++)
            {
                // Only vines whose countdown is done open here. The rest open from Update when
                // their delay runs out.
                if (delays[i] <= 0)
                {
                    anim[i].SetBool("gate_open", true);
                }
            }
            box.enabled = false;
        }
    }
}
