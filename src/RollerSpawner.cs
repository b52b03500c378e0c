/*
 * Keeps a population of AI_Roller children inside its box. Rollers already parented under it are
 * adopted at Start. Whenever one is found dead and the list is below maxRollers, a replacement
 * drops in at a random horizontal spot within the box's size.
 */
using System.Collections.Generic;
using UnityEngine;

public class RollerSpawner : BaseLock
{
    private List<AI_Roller> rollerList = new List<AI_Roller>();

    public int maxRollers;
    public GameObject rollerPrefab;
    private BoxCollider box;
    private int currentRollerCount = 0;

    protected override void Start()
    {
        // Add all already exisiting rollers
        AI_Roller[] rollers = GetComponentsInChildren<AI_Roller>();
        for (int i = 0; i < rollers.Length; i++)
        {
            rollerList.Add(rollers[i]);
        }

        box = GetComponent<BoxCollider>();
    }

    protected override void Update()
    {
        base.Update();

        // At most one dead roller is handled per frame. The break avoids walking past an entry
        // shifted by RemoveAt, and any other dead rollers are found on later frames.
        for (int i = 0; i < rollerList.Count; i++)
        {
            if (!rollerList[i].IsAlive())
            {
                rollerList.RemoveAt(i);
                if (rollerList.Count < maxRollers)
                {
                    spawnNew();
                }
                break;
            }
        }
    }


    private Vector3 getRandomSpawnPos()
    {
        // Define total spawn area
        float w = Random.Range(-0.5f, 0.5f);
        float h = Random.Range(-0.5f, 0.5f);

        // Offsets reach half the box's world size each way on x and z. They are centred on the
        // transform rather than the box, at the transform's own height.
        Vector3 spawnScl = box.bounds.size;
        spawnScl.x *= w;
        spawnScl.z *= h;
        spawnScl.y = 0;

        // Add spawn to transform
        return (transform.position + spawnScl);
    }

    private void spawnNew()
    {
        GameObject newRoller = Instantiate(rollerPrefab, getRandomSpawnPos(), Quaternion.identity);
        newRoller.transform.SetParent(this.transform);
        AI_Roller roller = newRoller.GetComponent<AI_Roller>();
        if (roller)
        {
            // A replacement is only tracked if the prefab carries an AI_Roller.
            roller.SpawnFalling();
            rollerList.Add(roller);
        }
    }
}
