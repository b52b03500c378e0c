/*
 * A lock that, on unlocking, triggers its Bullknockers once and tells LodChase how many to prepare
 * for. After that, a death-plane call can remove them. Editor gizmos draw each bull's charge lane.
 */
using UnityEngine;

public class BullknockerSpawn : BaseLock
{
    public Bullknocker[] bull;

    bool done;

    protected override void doUnlock()
    {
        // done also gates DeathPlaneTriggered, so bulls are only removed after they have been
        // released.
        if (!done)
        {
            if (LodChase.instance)
            {
                // The count is bull.Length, which includes empty slots.
                LodChase.instance.FireFingerGunPrep(bull.Length);
            }
            done = true;
            base.doUnlock();
            for (int i = 0; i < bull.Length; i++)
            {
                if (bull[i])
                {
                    bull[i].Trigger();
                }
            }
        }
    }

    public void DeathPlaneTriggered()
    {
        if (done)
        {
            for (int i = 0; i < bull.Length; i++)
            {
                if (bull[i])
                {
                    Destroy(bull[i].gameObject);
                }
                // The slot is cleared so later passes skip it.
                bull[i] = null;
            }
        }
    }

    private void OnDrawGizmos()
    {
        for (int i = 0; i < bull.Length; i++)
        {
            if (bull[i] != null)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawCube(bull[i].transform.position, Vector3.one);
                Gizmos.color = Color.red;
                Gizmos.DrawCube(bull[i].transform.position + bull[i].transform.forward * 3f, Vector3.one);
                Gizmos.DrawLine(bull[i].transform.position - bull[i].transform.right * 2f, bull[i].transform.position - bull[i].transform.right * 2f + bull[i].transform.forward * 16f);
                Gizmos.DrawLine(bull[i].transform.position + bull[i].transform.right * 2f, bull[i].transform.position + bull[i].transform.right * 2f + bull[i].transform.forward * 16f);
            }
        }
    }
}
