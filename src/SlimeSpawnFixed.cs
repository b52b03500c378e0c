/*
 * While unlocked, releases the prefabs in slimeList one by one in order, each after a random
 * interval between the minimum and maximum times, and stops after the last. Each is placed one
 * unit ahead, parented to the current room's contents when a room exists, and launched forward.
 */
using UnityEngine;

public class SlimeSpawnFixed : BaseLock {

    public GameObject[] slimeList;
    public float minTimeBetweenSpawn;
    public float maxTimeBetweenSpawn;
    int index;
    float timer;

    protected override void Start ()
    {
        base.Start();
    }

	void FixedUpdate ()
    {
        if (IsUnlocked())
        {
            // timer starts at 0, so the first slime comes on the first unlocked step.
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
        if (index < slimeList.Length)
        {
            doSpawn(slimeList[index]);
            index++;
        }
    }

    void doSpawn(GameObject prefab)
    {
        GameObject g = Instantiate(prefab, transform.position + transform.forward, transform.rotation);
        if (GameRoom.currentRoom)
        {
            if (g != null)
            {
                g.transform.SetParent(GameRoom.GetCurrentContents());
            }
        }
        AI_Slime s = g.GetComponent<AI_Slime>();
        if (s)
        {
            s.PipeSpawn(transform.forward * 10f);
        }
    }

    private void OnDrawGizmos ()
    {
        Gizmos.DrawLine(transform.position, transform.position + transform.forward);
    }

}
