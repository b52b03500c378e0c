/*
 * Releases sludges through a pipe in three phases driven by blob's active flag and two timers.
 * While fewer than maxSpawnCount sludges exist, timer builds to timeToWait and activates the blob.
 * The blob then slides along pipeLength over holdTime, swells by scaleCurve over shakeTime, and is
 * replaced by a real sludge at the pipe's end. Destroyed sludges are pruned each step, which frees
 * room.
 */
using UnityEngine;
using System.Collections.Generic;

public class SludgeSpawner : MonoBehaviour {
    public List<AI_SludgeBrain> sludgeList = new List<AI_SludgeBrain>();
    public float pipeLength;
    public int maxSpawnCount;
    public float timeToWait;
    float timer;
    public GameObject sludgePrefab;
    public GameObject blob;
    float shakeTimer;
    float holdTime = 1f;
    float shakeTime = 0.35f;
    float scale;
    public AnimationCurve scaleCurve;
    float scaleTimer;
    AI_SludgeBrain sludgeToRelease;
    float releaseTimer;
    public float spawnSpeed = 1f;

    void FixedUpdate()
    {
        checkSludgeList();
        if (blob.activeSelf)
        {
            if (releaseTimer > 0f)
            {
                releaseTimer -= Time.fixedDeltaTime;
                // p goes from 0 to 1 as releaseTimer drains. Example: with holdTime 1 and
                // pipeLength 4, the blob is 2 units along after half a second. The shake timer is
                // reset on every step, so the swell starts only after the slide.
                float p = 1f - (releaseTimer / holdTime);
                blob.transform.position = transform.position + (transform.forward * p * pipeLength) + Vector3.up;
                shakeTimer = shakeTime;
                scale = 0f;
            }
            else if (shakeTimer > 0f)
            {
                shakeTimer -= Time.fixedDeltaTime;
                float p = 1f - (shakeTimer / shakeTime);
                scale = scaleCurve.Evaluate(p);
                blob.transform.localScale = new Vector3(1.9f + scale, 1.9f + scale, 1.9f + scale);
                if (shakeTimer <= 0f)
                {
                    spawn();
                }
            }
        }
        else if (sludgeList.Count < maxSpawnCount)
        {
            // Inside FixedUpdate, Unity's Time.deltaTime returns the fixed step.
            timer += Time.deltaTime;
            if (timer >= timeToWait)
            {
                timer = 0f;
                
                blob.transform.position = transform.position + Vector3.up;
                blob.transform.localScale = new Vector3(1.9f, 1.9f, 1.9f);
                blob.SetActive(true);
                releaseTimer = holdTime;
            }
        }
    }

    void checkSludgeList ()
    {
        for (int i = sludgeList.Count - 1; i >=0; i--)
        {
            if (sludgeList[i] == null)
            {
                sludgeList.RemoveAt(i);
            }
        }
    }

    void spawn ()
    {
        blob.SetActive(false);
        if (sludgePrefab != null)
        {
            Debug.Log("SPAWN SLUDGE");
            GameObject g = Instantiate(sludgePrefab, transform.position + transform.forward * pipeLength, Quaternion.identity);
            sludgeToRelease = g.GetComponent<AI_SludgeBrain>();
            if (sludgeToRelease)
            {
                sludgeList.Add(sludgeToRelease);
            }

            // Released without a jump, moving along the pipe at spawnSpeed.
            sludgeToRelease.Spawn(transform.forward * spawnSpeed, false);
            g.transform.SetParent(transform.parent);
        }
    }
}
