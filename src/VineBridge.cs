/*
 * Animates a vine bridge tied to a BaseLock. While locked, each vine Animator holds gate_open true
 * and the BoxCollider is off. On unlock, vines receive gate_open false one after another, 0.1 s
 * apart in FixedUpdate. Once every vine has been told, the BoxCollider is enabled. Unlocking also
 * turns off an optional extra collider and blackens the emission of every child renderer.
 */
using UnityEngine;

public class VineBridge : BaseLock
{
    public Collider disableCollider;

    Animator[] vines;
    /// <summary>
    /// delay is the countdown to the next vine, and count is the index of the last vine told to
    /// close its gate_open.
    /// </summary>
    float delay;
    int count;

    BoxCollider box;

    Renderer[] meshes;

    protected override void Start()
    {
        box = GetComponent<BoxCollider>();
        // The vines are gathered before base.Start, so they exist if the base runs lock logic
        // during Start.
        vines = GetComponentsInChildren<Animator>();
        box.enabled = false;
        for (int i = 0; i < vines.Length; i++)
        {
            vines[i].SetBool("gate_open", true);
        }

        base.Start();

        meshes = GetComponentsInChildren<Renderer>();
    }

    private void OnEnable()
    {
        // Animator parameters can reset when an object is disabled, so re-enabling a locked bridge
        // re-applies gate_open to every vine.
        if(IsLocked())
        {
            vines = GetComponentsInChildren<Animator>();

            for (int i = 0; i < vines.Length; i++)
            {
                vines[i].SetBool("gate_open", true);
            }
        }
    }

    protected override void doUnlock()
    {
        base.doUnlock();
        delay = 0f;
        count = 0;
        // The first vine gets the change at once. With delay 0, the next fixed step moves on to
        // vine 1.
        vines[0].SetBool("gate_open", false);
        if(disableCollider)
        {
            disableCollider.enabled = false;
        }

        for (int i = 0; i < meshes.Length; i++)
        {
            meshes[i].material.SetColor("_EmissionColor", Color.black);
        }
        SoundEngine.Event("VineBridgeInteract", gameObject);
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        if (IsUnlocked())
        {
           if (count < vines.Length)
            {
                delay -= Time.fixedDeltaTime;
                if (delay <= 0)
                {
                    // Example: with 4 vines, vine 0 changes at unlock, vine 1 on the next fixed
                    // step, and vines 2 and 3 at 0.1 s intervals after that. count reaches 4 about
                    // 0.3 s in, and the box turns on.
                    count++;
                    delay = 0.10f;
                    if (count < vines.Length)
                    {
                        Debug.Log("Gate open false 1 ");
                        vines[count].SetBool("gate_open", false);
                    }
                }
            }
            if(count >= vines.Length)
            {
                // This keeps being set on every later fixed step, with no effect after the first.
                box.enabled = true;
            }
        }
    }

    /// <summary>
    /// Forcing open has no effect on the bridge.
    /// </summary>
    protected override void forceOpen()
    {
        
    }
}
