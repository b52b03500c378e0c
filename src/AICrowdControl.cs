/*
 * Spawns one minion from minionPrefab at (3, 0, 0) on Start and keeps a list of the AI_Brain
 * components it has spawned. Remove lets other code take a brain out of that list.
 */
using System.Collections.Generic;
using UnityEngine;

public class AICrowdControl : MonoBehaviour
{
    List<AI_Brain> brainList = new List<AI_Brain>();
    public GameObject minionPrefab;
    public float timeBetweenAttacks;

    float timer;
    void Start()
    {
        timer = timeBetweenAttacks;

        spawn(new Vector3(3, 0, 0));
    }

    public void Remove(AI_Brain ai)
    {
        brainList.Remove(ai);
    }

    void Add(AI_Brain ai)
    {
        brainList.Add(ai);
    }

    void spawn(Vector3 pos)
    {
        GameObject g = Instantiate(minionPrefab, pos, Quaternion.identity);

        var ai = g.GetComponent<AI_Brain>();

        // A spawned object without an AI_Brain stays in the scene but is not added to the list.
        if (ai)
        {
            Add(ai);
        }
    }

}
