/*
 * Spawn places a new copy of prefab at this object's position and rotation.
 */
using UnityEngine;

public class SignalSpawner : MonoBehaviour {

	public GameObject prefab;
	
	public void Spawn()
	{
		Object.Instantiate(prefab, transform.position, transform.rotation);
	}
}
