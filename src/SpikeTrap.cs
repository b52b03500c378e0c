/*
 * Runs a grid of spikes as one trap. Generate builds the grid into spikeList, and Start copies it
 * into a 2D array indexed by x and z. Each frame an unlocked stopKey stops all spikes once until
 * it locks again, a locked triggerKey clears pending spikes, and otherwise, after the initial
 * delay, the trap fires every repeatTime seconds as a wave along x, a wave along z, or all at
 * once. Only the all-at-once mode samples a spike to play a group drop sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpikeTrap : MonoBehaviour
{
    public GameObject spikePrefab;
    public int xSize;
    public int zSize;

    public float spikeSpeed;
    public float spikeTime;

    public GameObject spikeContainer;

    /// <summary>
    /// Row wrapper so the grid can be serialized, since Unity does not serialize multidimensional
    /// or nested arrays.
    /// </summary>
    [System.Serializable]
    public class MultiDimensionalGameObject
    {
        public SingleSpike[] array;
    }

    public MultiDimensionalGameObject[] spikeList;

    float triggerTimer;
    public float delay;
    public float repeatTime;

    bool dead;
    public BaseKey triggerKey;
    public BaseKey stopKey;

    SingleSpike[,] internalArray;

    public bool autoWaveX;
    public bool autoWaveZ;

    float spikingTime;
    bool playedDropSound;

    private void Start()
    {
        // spikeList must hold xSize rows of zSize spikes, or this copy throws.
        internalArray = new SingleSpike[xSize, zSize];
        for (int j = 0; j < xSize; j++)
        {
            for (int i = 0; i < zSize; i++)
            {
                internalArray[j, i] = spikeList[j].array[i];
            }
        }
    }
    bool trackAll;
    private void Update()
    {
        if (trackAll)
        {
            // Spike [0, 0] is sampled for the whole group; the drop sound plays once per drop and
            // re-arms when that spike stops dropping.
            if (internalArray[0, 0].IsDropping())
            {
                if (!playedDropSound)
                {
                    SoundEngine.Event("SpikeGroupFall", gameObject);
                    playedDropSound = true;
                }
            }
            else
            {
                playedDropSound = false;
            }
        }

        if (stopKey != null && stopKey.IsUnlocked())
        {
            if (!dead)
            {
                stopAll();
                dead = true;
            }
        }
        else
        {
            dead = false;
            if (triggerKey == null || triggerKey.IsUnlocked())
            {
                if (delay > 0f)
                {
                    delay -= Time.deltaTime;
                }
                else
                {
                    // triggerTimer starts at 0, so the first firing comes when it first drops
                    // below zero; with repeatTime zero or less nothing fires.
                    if (triggerTimer < 0f)
                    {
                        if (repeatTime > 0)
                        {
                            trigger();
                        }
                    }
                    else
                    {
                        triggerTimer -= Time.deltaTime;
                    }
                }
            }
            else
            {
                // Clears queued spikes every frame while triggerKey is locked; spikes already in
                // motion finish their run.
                stopAll();
            }
        }






    }

    void trigger()
    {
        if (autoWaveX)
        {
            TriggerWaveX();
        }
        else if (autoWaveZ)
        {
            TriggerWaveZ();
        }
        else
        {
            TriggerAll();
        }
        // The next firing is measured from this call.
        triggerTimer = repeatTime;
    }


    void stopAll()
    {
        for (int i = 0; i < xSize; i++)
        {
            for (int j = 0; j < zSize; j++)
            {
                internalArray[i, j].Stop();
            }
        }
    }

    /// <summary>
    /// Rebuilds the grid: deletes every child of spikeContainer, then places one spike per cell at
    /// offset (x, -8, z) from this object with a tilt of up to 1 degree per axis. The fixed seed
    /// gives the same tilts on every rebuild.
    /// </summary>
    public void Generate()
    {
        Random.InitState(10);
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in spikeContainer.transform)
        {
            children.Add(child.gameObject);
        }
        for (int i = children.Count - 1; i >= 0; i--)
        {
            DestroyImmediate(children[i]);
        }

        float rotAmount = 1f;

        spikeList = new MultiDimensionalGameObject[xSize];



        for (int i = 0; i < xSize; i++)
        {
            spikeList[i] = new MultiDimensionalGameObject();
            spikeList[i].array = new SingleSpike[zSize];
            for (int j = 0; j < zSize; j++)
            {
                Quaternion rotation = Quaternion.Euler(Random.Range(-rotAmount, rotAmount), Random.Range(-rotAmount, rotAmount), Random.Range(-rotAmount, rotAmount));
                spikeList[i].array[j] = Instantiate(spikePrefab, transform.position + new Vector3(i, -8, j), rotation, spikeContainer.transform).GetComponent<SingleSpike>();
                spikeList[i].array[j].timeToSpike = spikeTime;
            }
        }
    }

    public void TriggerWaveX()
    {
        Debug.Log("TriggerWave X");
        for (int i = 0; i < xSize; i++)
        {
            for (int j = 0; j < zSize; j++)
            {
                // Column x waits spikeSpeed * x seconds, making a wave along x; only the z 0 spike
                // of each column plays the wave sound.
                internalArray[i, j].Spike(spikeSpeed * i, j == 0);
            }
        }
        spikingTime = spikeSpeed * (xSize + 1) + 1f;
    }

    public void TriggerWaveZ()
    {
        for (int i = 0; i < zSize; i++)
        {
            for (int j = 0; j < xSize; j++)
            {
                // Same as TriggerWaveX with the axes swapped: the delay grows with z and the x 0
                // spike of each row plays the sound.
                internalArray[j, i].Spike(spikeSpeed * i, j == 0);
            }
        }
        spikingTime = spikeSpeed * (zSize + 1) + 1f;
    }

    public void TriggerAll()
    {
        // Turns on drop sound tracking in Update; it stays on afterwards.
        trackAll = true;
        SoundEngine.Event("SpikeGroupRise", gameObject);
        for (int i = 0; i < xSize; i++)
        {
            for (int j = 0; j < zSize; j++)
            {
                internalArray[i, j].Spike();
            }
        }
    }
}
