/*
 * A spike that fires itself when something enters while it is not running, below the damage height
 * and has no queued delays.
 */
using UnityEngine;

public class SingleAutoSpike : SingleSpike
{
    protected override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);
        if (!spiking)
        {
            if (spikeValue < 0.4f && waitList.Count <= 0)
            {
                Spike();
            }
        }
    }
}
