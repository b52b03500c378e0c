/*
 * A Ladder that starts unclimbable, with every section hidden except the last. Once its BaseLock
 * unlocks, it reveals the sections from the last index down, one every 0.05 seconds. Each one
 * flashes and plays a step sound, and the ladder becomes climbable after index 0. Section glow
 * fades over half a second. If the keys are already unlocked at Start, unlockLadder shows every
 * section at once and skips the staged reveal.
 */
using UnityEngine;

public class LadderLock : Ladder
{
    BaseLock lockComponent;
    int sectionCount = 0;

    MeshRenderer[] renderers;
    float[] glow;
    bool doUnlock = false;
    float timer = 0;
    // Start is called before the first frame update
    protected override void Start()
    {
        // Cleared before base.Start so the trigger callbacks return early until the lock opens.
        unlocked = false;
        base.Start();
        climbable = false;
        lockComponent = GetComponent<BaseLock>();
        renderers = new MeshRenderer[sections.Length];
        glow = new float[renderers.Length];
        // Stops before the last index, so the last section stays visible while the others are
        // hidden.
        for (int i = 0; i < sections.Length-1; i++)
        {
            if (sections[i] != null)
            {
                renderers[i] = sections[i].GetComponent<MeshRenderer>();
                sections[i].gameObject.SetActive(false);
            }
        }
        sectionCount = sections.Length - 1;
        if (sections[sectionCount] != null)
        {
            renderers[sectionCount] = sections[sectionCount].GetComponent<MeshRenderer>();
        }

        if(lockComponent.KeysAreUnlocked())
        {
            unlockLadder();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(!doUnlock && lockComponent.IsUnlocked())
        {
            unlocked = true;
            doUnlock = true;
        }
        if (doUnlock)
        {
            if (sectionCount >= 0)
            {

                // The timer starts at 0, so the first section appears on the first unlocked frame.
                timer -= Time.deltaTime;
                if (timer <= 0)
                {
                    if (sections[sectionCount] != null)
                    {
                        sections[sectionCount].SetActive(true);
                    }
                    glow[sectionCount] = 1;
                    if (renderers[sectionCount] != null)
                    {
                        renderers[sectionCount].material.SetFloat("_Glow", glow[sectionCount]);
                    }

                    sectionCount--;
                    // Adds to the timer rather than setting it, so time left over from a long
                    // frame carries over to the next reveal.
                    timer += 0.05f;
                    SoundEngine.Switch("GroundMaterial", "Ladder", gameObject);
                    SoundEngine.Event("Step", gameObject);
                    if (sectionCount < 0)
                    {
                        climbable = true;
                    }
                }
            }
            updateGlow();
        }
    }

    void updateGlow()
    {

        for (int i = 0; i < glow.Length; i++)
        {
            // Glow falls from 1 to 0 in 0.5 seconds and is written ×5, so it peaks at 5.
            glow[i] -= Time.deltaTime/0.5f;
            if (glow[i] < 0)
                glow[i] = 0;
            if (renderers[i] != null)
            {
                renderers[i].material.SetFloat("_Glow", glow[i] * 5);
            }
        }

        
    }

    void unlockLadder()
    {
        Debug.Log("Unlock Ladder");
        unlocked = true;
        doUnlock = true;
        // -1 skips the staged reveal; updateGlow still runs, but every glow stays 0.
        sectionCount = -1;
        climbable = true;
        for (int i = 0; i < sections.Length; i++)
        {
            if (sections[i] != null)
            {
                sections[i].gameObject.SetActive(true);
            }
        }
    }

    
}
