/*
 * Spawns wave prefabs in order as children of this object, and ends the fight once all are spawned
 * and every tracked EnemyWave is disabled; after that IsWon returns true. The first wave comes 2
 * seconds in. Each spawn adds timeBetweenWaves to the timer, and the wait is cut to 0.5 seconds
 * once the current waves are all dead. With an empty waves array, the fight ends on the first
 * Update.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaveSpawner : MonoBehaviour
{
    public GameObject[] waves;
    public float timeBetweenWaves;
    List<EnemyWave> spawnedWaves = new List<EnemyWave>();

    private int waveIndex;
    private float timer;


    // Start is called before the first frame update
    void Start()
    {
        timer = 2;
    }

    public void StartWaves()
    {
    }

    // Update is called once per frame
    void Update()
    {
        Debug.Log("Dead?: " + currentWavesDead() + " timer: " + timer + " index: " + waveIndex);
        if (timer > 0)
        {
            timer -= Time.deltaTime;

            if (timer <= 0)
            {
                nextWave();
            } else if (timer > 0.5f && currentWavesDead() && waveIndex > 0)
            {
                timer = 0.5f;
            }
        }
        if (waveIndex >= waves.Length && currentWavesDead())
        {
            endFight();
        }
    }

    void nextWave()
    {
        if (waveIndex == 0) SoundEngine.Event("AvariceStart", gameObject);
        if (waveIndex < waves.Length)
        {
            spawnWave();
        }
    }

    void spawnWave()
    {
        if (waveIndex < waves.Length)
        {
            // The timer is at or below zero here, so with 10 the next wave comes about 10 seconds
            // later. After the last wave the timer stays at or below zero and the countdown stops.
            timer += timeBetweenWaves;
            GameObject go = Instantiate(waves[waveIndex], transform.position, Quaternion.identity);
            go.transform.SetParent(transform);
            EnemyWave _ew = go.GetComponent<EnemyWave>();
            if (_ew)
            {
                spawnedWaves.Add(_ew);
            }
            waveIndex++;
        }
    }

    bool currentWavesDead()
    {
        for (int i = 0; i < spawnedWaves.Count; ++i)
        {
            // Only prefabs with an EnemyWave are tracked, and a wave counts as dead once that
            // component is disabled.
            if (spawnedWaves[i].enabled) return false;
        }

        return true;
    }

    void endFight()
    {
        Debug.Log("END WAVES");
        enabled = false;
        SoundEngine.Event("AvariceEnd", gameObject);
    }

    public bool IsWon()
    {
        return !enabled;
    }
}
