/*
 * While the player is within activationRange, the lantern fires embers in waves. It waits
 * timeBetweenWaves, then fires embers spaced by popTimer until spawnCount reaches zero, and the
 * wave timer restarts. Every ember it spawns is tracked. When windForce is positive, the current
 * room's wind direction scaled by windForce is pushed onto each tracked ember every physics step.
 */
using System.Collections.Generic;
using UnityEngine;

public class FireLantern : MonoBehaviour
{
    private List<FireEmber> emberList = new List<FireEmber>();

    public float activationRange = 32;

    public GameObject spawnObject;
    public float timeBetweenWaves;
    public float popTimer = 0;
    public Transform spawnPoint;
    public float spawnPowerMinimum;
    public float spawnPowerMaximum;

    public Vector3 spawnScale;

    // Wind
    [Space(10)]
    public float windForce;
    private Vector3 windVector;

    private float spawnTimer = 0;
    private int spawnCount = 0;

    void Start()
    {
        // The first wave waits a full timeBetweenWaves and fires three embers.
        spawnTimer = timeBetweenWaves;
        spawnCount = 3;
        windVector = Vector3.left;
    }

    public void SpawnEmbers(int count = 3)
    {
        // This sets how many embers remain in the current or next wave; once that wave ends the
        // count returns to three.
        spawnCount = count;
    }

	private void FixedUpdate()
	{
        Vector3 vDis = ((PlayerGlobal.instance.transform.position) - transform.position);
        float dist = vDis.magnitude;
        // The countdown runs only in range and while positive; spitFire always leaves it above
        // zero.
        if ((dist < activationRange) 
            && (spawnTimer > 0))
		{
            spawnTimer -= Time.fixedDeltaTime;
            if (spawnTimer <= 0)
            {
                spitFire();
            }
        }

        // Wind fire
        if (windForce > 0)
        {
            // Without a current room the previous vector is kept; before any room it is the
            // unscaled Vector3.left.
            if (GameRoom.currentRoom != null)
            {
                windVector = GameRoom.currentRoom.windVector.normalized * windForce;
            }
            // Walking backwards lets destroyed embers, which compare equal to null in Unity, be
            // removed without skipping entries.
            for (int i = emberList.Count - 1; i >= 0; i--)
            {
                if (emberList[i] == null)
                {
                    emberList.RemoveAt(i);
                }
                else
                {
                    emberList[i].WindBlow(windVector);
                }
            }
        }
    }

    private void spitFire()
    {
        GameObject newEmber= Instantiate(spawnObject, spawnPoint.transform.position, Quaternion.identity);
        FireEmber ember = newEmber.GetComponent<FireEmber>();
        ember.Spawn(spawnPowerMinimum, spawnPowerMaximum, spawnScale);
        emberList.Add(ember);

        spawnCount--;
        if (spawnCount <= 0)
        {
            // For example, with popTimer 0.2 a wave fires an ember, waits 0.2, fires, waits 0.2,
            // fires, and then waits a full timeBetweenWaves.
            spawnTimer = timeBetweenWaves;
            spawnCount = 3;
        }
        else
        {
            // Epsilon keeps the timer positive when popTimer is 0. The next ember then fires on
            // the following step, instead of the countdown halting at zero.
            spawnTimer = Mathf.Max(popTimer, Mathf.Epsilon);
        }
    }

    private void OnDrawGizmos()
    {
        Globals.DrawGizmoCircle(transform.position, spawnPowerMinimum, spawnScale);
        Globals.DrawGizmoCircle(transform.position, spawnPowerMaximum, spawnScale);

        Gizmos.DrawWireSphere(transform.position, activationRange);

        if (windForce > 0)
        {
            Gizmos.DrawLine(transform.position, transform.position + (windVector.normalized * windForce));
        }
    }
}
