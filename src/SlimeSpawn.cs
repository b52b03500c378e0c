/*
 * Spawns slimes while unlocked and keeps the total slimeAmount of its living slimes within
 * maxSlimeCount. Slimes already childed under it are counted at Start. Each fixed step the list is
 * pruned and the total rebuilt. When the random timer runs out, a size is chosen that fits the
 * remaining room.
 */
using UnityEngine;
using System.Collections.Generic;

public class SlimeSpawn : BaseLock {
    List<AI_Slime> slimeList = new List<AI_Slime>();
    public GameObject slime1Prefab;
    public GameObject slime2Prefab;
    public GameObject slime4Prefab;

    public int maxSlimeCount;
    /// <summary>
    /// Sum of slimeAmount over tracked slimes; checkList rebuilds it on every unlocked step.
    /// </summary>
    public int currentSlimeCount;
    public int maxSlimeSize = 4;
    public float minTimeBetweenSpawn;
    public float maxTimeBetweenSpawn;
    float timer;

    AI_Slime[] preSpawn;

    void checkPreSpawn ()
    {
        preSpawn = GetComponentsInChildren<AI_Slime>();
        for (int i = 0; i < preSpawn.Length; i++)
        {
            if (preSpawn[i])
            {
                currentSlimeCount += preSpawn[i].slimeAmount;
                slimeList.Add(preSpawn[i]);
            }
        }
    }

    protected override void Start ()
    {
        base.Start();
        checkPreSpawn();
        timer = Random.Range(minTimeBetweenSpawn, maxTimeBetweenSpawn);
    }

	void FixedUpdate ()
    {
        if (IsUnlocked())
        {
            checkList();
            if (timer > 0f)
            {
                timer -= Time.fixedDeltaTime;
            }
            else
            {
                timer = Random.Range(minTimeBetweenSpawn, maxTimeBetweenSpawn);
                spawn();
            }
        }
	}

    void spawn ()
    {
        // Room left, capped at maxSlimeSize. Example: a max of 10, a current count of 7 and a cap
        // of 4 give 3, so only size 2 or size 1 can spawn. With room below 1 nothing spawns,
        // though the timer has already restarted.
        int smallest = maxSlimeCount - currentSlimeCount;
        if (maxSlimeSize < smallest)
        {
            smallest = maxSlimeSize;
        }
        int i = Random.Range(0, 100);
        // i is 0 to 99. With 4 or more room the odds are 49% large, 30% medium and 21% small; with
        // 2 or 3 room they are 69% medium and 31% small.
        if (smallest >= 4)
        {
            if (i > 50)
            {
                doSpawn(slime4Prefab);
            }
            else if (i > 20)
            {
                doSpawn(slime2Prefab);
            }
            else
            {
                doSpawn(slime1Prefab);
            }
        }
        else if (smallest >= 2)
        {
            if (i > 30)
            {
                doSpawn(slime2Prefab);
            }
            else
            {
                doSpawn(slime1Prefab);
            }
        }
        else if (smallest >= 1)
        {
            doSpawn(slime1Prefab);
        }
    }

    void doSpawn (GameObject prefab)
    {
        // The slime is placed one unit ahead and launched forward at 10 units per second. Its
        // amount is counted at once, so the total covers it before the next checkList.
        AI_Slime s = Instantiate(prefab, transform.position + transform.forward, Quaternion.identity).GetComponent<AI_Slime>();
        if (s)
        {
            currentSlimeCount += s.slimeAmount;
            s.PipeSpawn(transform.forward * 10f);
            slimeList.Add(s);
        }
    }

    void checkList ()
    {
        currentSlimeCount = 0;
        // Walks backwards so RemoveAt does not skip entries; destroyed or dead slimes drop out of
        // the list and out of the total.
        for (int i = slimeList.Count - 1; i >= 0; i --)
        {
            if (slimeList[i] == null || !slimeList[i].IsAlive())
            {
                slimeList.RemoveAt(i);
            }
            else
            {
                currentSlimeCount += slimeList[i].slimeAmount;
            }
        }
    }
}
