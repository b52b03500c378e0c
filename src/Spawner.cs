/*
 * Spawns enemies from prefabList and tracks their AI brains, dropping dead ones each physics step,
 * so GetEnemyCount gives the number of living spawned enemies.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spawner : MonoBehaviour
{
    public GameObject[] prefabList;

    protected List<AI_Brain> enemies = new List<AI_Brain>();

    public GameObject SpawnEnemyAt(int enemyId, Vector3 pos, Quaternion rotation)
    {
        // An enemyId outside prefabList returns null without spawning.
        if (enemyId < prefabList.Length)
        {
            GameObject newEnemy = Instantiate(prefabList[enemyId], pos, rotation);
            AI_Brain brain = newEnemy.GetComponent<AI_Brain>();
            if (brain)
            {
                // Spawned brains see the whole arena (999 range, 360-degree view) and always know
                // where the player is. Only objects that have a brain are counted.
                brain.visionDistance = 999f;
                brain.fov = 360f;
                brain.SetAlwaysKnowWherePlayerIs(true);
                enemies.Add(brain);
            }
            return newEnemy;
        }
        return null;     
    }

    public GameObject SpawnEnemyAt(int enemyId, Vector3 pos)
    {
        return SpawnEnemyAt(enemyId, pos, Quaternion.identity);
    }

    private void FixedUpdate()
    {
        // Iterating backward keeps RemoveAt from skipping the next entry.
        for (int i = enemies.Count - 1; i >= 0; i--)
        {
            if (!enemies[i].IsAlive())
            {
                enemies.RemoveAt(i);
            }
        }
    }

    public int GetEnemyCount()
    {
        return enemies.Count;
    }
}
