/*
 * Spawns a ring of pots around the room centre, one every 0.1 seconds after a one-second delay,
 * and spins it ever faster once the ring is nearly full. WitchBoss calls StartParty, picks one pot
 * with GetTargetPot and then calls InsidePot, after which the ring speeds up further and sinks.
 * When the target pot is destroyed, every pot is damaged, the list is cleared and the boss is told
 * through EndParty. Pots are placed each step around the rotator's position rather than parented
 * to it.
 */
using UnityEngine;
using System.Collections.Generic;

public class WitchPotParty : MonoBehaviour {

    public GameObject potPrefab;
    public int maxPots;
    public Transform roomCenter;
    public float radius;

    public float timeBetweenPots;

    public GameObject poofPrefab;

    public float rotateSpeed;
    private float currentSpeed;

    float speedMultiplier = 1;

    bool spawning;
    float timer;

    float angle;

    float tween;
    bool partyActive;

    public float height;
    GameObject rotator;

    List<Pot> potList = new List<Pot>();

    WitchBoss boss;
    Pot targetPot;

    void Start()
    {
        // Holds the ring's centre position; pot positions are computed from angle, not from its
        // rotation.
        rotator = new GameObject("_rotator");
        rotator.transform.position = roomCenter.position + Vector3.up * height;

        boss = GetComponent<WitchBoss>();
    }

    public void StartParty()
    {
        spawning = true;
        timer = 1f;
        tween = 0;
        speedMultiplier = 1;
        rotator.transform.position = roomCenter.position + Vector3.up * height;
    }

    public Transform GetTargetPot()
    {
        // The int overload of Random.Range excludes the maximum, so r is a valid index; an empty
        // list would throw.
        List<Pot> livePots = potList.FindAll(p => p != null);
        int r = Random.Range(0, livePots.Count);

        targetPot = livePots[r];

        return targetPot.transform;
    }

    void FixedUpdate()
    {
        if (spawning)
        {
            timer -= Time.fixedDeltaTime;

            if (timer <= 0)
            {
                addPot();
                timer += 0.1f;

                // Spawning stops one pot short, e.g. maxPots 8 stops at 7 pots.
                if (potList.Count >= maxPots - 1)
                {
                    spawning = false;
                }
            }
        }

        if(partyActive)
        {
            updateParty();
        }

        if (potList.Count >= maxPots - 1)
        {
            rotator.transform.rotation = Quaternion.Euler(0, angle, 0);
            // Speed rises by a quarter of rotateSpeed per second and reaches the cap after about
            // four seconds.
            currentSpeed += Time.deltaTime * rotateSpeed/4;

            if(currentSpeed > rotateSpeed)
            {
                currentSpeed = rotateSpeed;
            }

            angle += currentSpeed * Time.fixedDeltaTime * speedMultiplier;
        }
        else
        {
            // Once endParty clears the list, the spin speed drops back to zero for the next party.
            currentSpeed = 0;
        }

        updatePotRotation();
    }

    void updateParty()
    {
        // The multiplier climbs by 8 per second from 1 to 20, taking about 2.4 seconds, and only
        // then does tween lower the ring over 0.5 seconds.
        if (speedMultiplier < 20)
        {
            speedMultiplier += Time.fixedDeltaTime * 8;
        }
        else if(tween < 1)
        {
            tween += Time.fixedDeltaTime / 0.5f;
        }

        rotator.transform.position = Vector3.Lerp(roomCenter.position + Vector3.up * height, roomCenter.position, tween);

        // Unity's overloaded == treats a destroyed pot as null, so destroying the target ends the
        // party.
        if(targetPot == null)
        {
            endParty();
        }
    }

    public void InsidePot()
    {
        partyActive = true;
    }

    void endParty()
    {
        spawning = false;
        partyActive = false;
        Debug.Log("END PARTY: " + potList.Count);
        for (int i = 0; i < potList.Count; i++)
        {
            if (potList[i] != null)
            {
                // The sound id is cleared before each surviving pot takes 5 damage and 5 poise
                // damage from the room centre.
                potList[i].SetSoundId("");
                potList[i].ReceiveDamage(5, 5, roomCenter.position, potList[i].transform.position);
            }
        }

        potList.Clear();
        boss.EndParty();
    }

    void addPot()
    {
        if (potList.Count < maxPots)
        {
            Debug.Log("ADD POT");
            // Slots are evenly spaced; slot i sits at step × i + angle, e.g. 45° apart for 8 pots.
            float step = 360f / maxPots;
            Vector3 spawnPos = rotator.transform.position + Quaternion.Euler(0, step * potList.Count + angle, 0) * Vector3.forward * radius;

            if (poofPrefab)
                Instantiate(poofPrefab, spawnPos, Quaternion.Euler(-90, 0, 0));

            GameObject go = Instantiate(potPrefab, spawnPos, Quaternion.identity);
            Pot pot = go.GetComponent<Pot>();

            potList.Add(pot);
        }
    }

    void updatePotRotation()
    {
        float step = 360f / maxPots;

        for (int i = 0; i < potList.Count; i++)
        {
            // Destroyed pots keep their slot index, so the remaining pots keep their spacing.
            if(potList[i] != null)
            {
                float phaseAngle = step * i + angle;
                potList[i].transform.position = rotator.transform.position + Quaternion.Euler(0, phaseAngle, 0) * Vector3.forward * radius;
            }
        }
    }
}
