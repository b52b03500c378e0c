/*
 * When a Player-tagged collider enters the trigger, sets the current spawn ID and saves this scene
 * and ID as the spawn point.
 */
using UnityEngine;

public class BackupForceSpawnPoint : MonoBehaviour
{
    public string spawnScene;
    public string spawnId;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            LevelSpawn.currentSpawnID = spawnId;
            Debug.Log("currentSpawnID FORCED: " + LevelSpawn.currentSpawnID);
            GameSave.GetSaveData().SetSpawnPoint(spawnScene, spawnId);
        }
    }
}
