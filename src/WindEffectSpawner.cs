/*
 * Spawns wind effect prefabs every frequency seconds plus a random extra. Each spawn point comes
 * from a raycast through a random screen pixel of the player camera. Each spawn faces the wind
 * direction from WindControl, or this object's forward when there is no WindControl.
 */
using System;
using UnityEngine;

public class WindEffectSpawner : MonoBehaviour {
    public float frequency;
    public float randomFrequency;

    public GameObject windPrefab;
    public float spawnHeight;

    float timer;

    public float spawnOffset;
    public bool floorOnly;

    Vector3 windVector;

    void Start()
    {
        resetTimer();
        if (WindControl.instance)
            windVector = WindControl.instance.transform.forward;
        else
            windVector = transform.forward;
    }

    void Update()
    {
        if (WindControl.instance)
            windVector = WindControl.instance.transform.forward;
        else
            windVector = transform.forward;

        timer -= Time.deltaTime;

        if (timer <= 0f && PlayerGlobal.instance != null)
        {
            Vector3 point = getSpawnPoint();

            // A zero vector means the raycast missed or hit too steep a surface. The timer is then
            // not reset, so another point is tried next frame.
            if (point.magnitude > 0f)
            {
                Instantiate(windPrefab, point - windVector * spawnOffset, Quaternion.LookRotation(windVector));
                resetTimer();
            }
        }
    }

    private void resetTimer()
    {
        timer = frequency + UnityEngine.Random.Range(0f, randomFrequency);
    }

    private Vector3 getSpawnPoint()
    {
        RaycastHit hit;

        Vector3 randomPoint = new Vector3(UnityEngine.Random.Range(0, Screen.width), UnityEngine.Random.Range(0, Screen.height), 0f);
        Ray ray = PlayerGlobal.GetCamera().ScreenPointToRay(randomPoint);

        if (Physics.Raycast(ray, out hit))
        {
            // With floorOnly set, hits whose normal has a y below 0.8, meaning steeper than about
            // 37 degrees, are rejected.
            if (floorOnly && hit.normal.y < 0.8f)
                return Vector3.zero;
        }
        else
            return Vector3.zero;

        return hit.point + Vector3.up * spawnHeight;
    }
}
