/*
 * After spawning, hands the PlayerSensors found under this object in Start to the spawned object's
 * AI_PlayerNodeTracker, if it has one.
 */
using UnityEngine;

public class WaveEnemy_PlagueKnight : WaveEnemy {
	PlayerSensor[] sensors;

    void Start()
    {
        sensors=GetComponentsInChildren<PlayerSensor>();
    }

    public override void DidSpawn(GameObject spawnedObject) {
		base.DidSpawn(spawnedObject);
		AI_PlayerNodeTracker p=spawnedObject.GetComponent<AI_PlayerNodeTracker>();
		if(p) {
			Debug.Log("Set PlaugeKnight nodes");
			p.SetNodesExternal(sensors);
		}
	}
}
