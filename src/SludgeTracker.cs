/*
 * Counts the living sludges that report to it, split pieces included, and unlocks once none are
 * left.
 */
using UnityEngine;

public class SludgeTracker : BaseKey {
    int sludgeCount;

    void Start()
    {
        AI_SludgeBrain[] sludges = FindObjectsOfType<AI_SludgeBrain>();
        for (int i = 0; i < sludges.Length; i++)
        {
            if (sludges[i].tracker == this)
                sludgeCount++;
        }
    }

    public void AddSludge()
    {
        sludgeCount++;
    }

    public void RemoveSludge()
    {
        sludgeCount--;

        if (sludgeCount <= 0)
        {
            sludgeCount = 0;
            if (IsLocked())
                Unlock();
        }
    }
}
