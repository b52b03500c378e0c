/*
 * Spawns pots at one point on a fixed interval, cycling through the prefabs and keeping a pool of
 * at most maxObjects. Pots that touch this object's trigger are deactivated, and the spawner
 * reuses them later.
 */
using System.Collections.Generic;
using UnityEngine;

public class PotBeltSpawner : MonoBehaviour
{
	public GameObject[] prefabs;
	public float timeBetweenSpawns;
	public Transform spawnPoint;
	public int maxObjects = 5;
	List<GameObject> spawnedObjects = new List<GameObject>();

	int index;
	float timer;

	void Update ()
	{
		timer += Time.deltaTime;
		if (timer >= timeBetweenSpawns) {
			// Subtracting instead of zeroing keeps the overshoot: with an interval of 2, a timer
			// of 2.05 leaves 0.05 toward the next spawn.
			timer -= timeBetweenSpawns;
			doSpawn ();
		}
	}

	void doSpawn ()
	{    
		// Destroyed pots are dropped first so getUnused never touches a destroyed object.
		checkList ();
        
		// A reused pot stays whatever prefab it came from, because prefabs[index] is only used for
		// new pots. If the pool is full and every pot is active, nothing spawns this tick.
		GameObject pot = getUnused ();
		if (pot == null && spawnedObjects.Count < maxObjects) {
			//spawn a new one
			pot = Instantiate (prefabs [index], spawnPoint.position, spawnPoint.localRotation);
			spawnedObjects.Add (pot);
		}

		if (pot) {
			pot.transform.position = spawnPoint.position;
			pot.transform.rotation = spawnPoint.localRotation;
			Pot p = pot.GetComponent<Pot> ();
			if (p) {
				p.ResetPosition ();
			}
			pot.SetActive (true);
		}
            
		// The prefab index advances every tick, even when nothing spawned.
		index++;
		if (index >= prefabs.Length) {
			index = 0;
		}
	}

	void checkList ()
	{
		for (int i = spawnedObjects.Count - 1; i >= 0; i--) {
			if (spawnedObjects [i] == null) {
				spawnedObjects.RemoveAt (i);
			}
		}
	}

	void OnTriggerEnter (Collider other)
	{
		if (spawnedObjects.Contains (other.gameObject)) {
			other.gameObject.SetActive (false);
		}
	}

	GameObject getUnused ()
	{
		for (int i = 0; i < spawnedObjects.Count; i++) {
			if (!spawnedObjects [i].activeSelf) {
				return spawnedObjects [i];
			}
		}

		return null;
	}
}
