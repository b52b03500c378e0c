/*
 * Moves the player to spawnPoint on load when the save's spawn ID equals keyId and the player did
 * not arrive through a door; if the scene's default door is already unlocked, that door becomes
 * the save spawn instead. During roughly the first second after load, touching this trigger saves
 * keyId as the current scene's spawn.
 */
using UnityEngine;

public class DoorOverrider : MonoBehaviour {
	public string keyId;
	public Transform spawnPoint;

	/// <summary>
	/// Counts down in fixed timesteps; once it reaches zero, later trigger entries no longer
	/// rewrite the spawn.
	/// </summary>
	private float timer = 1.0f;
	private void Start(){
		bool shouldSet = keyId == GameSave.GetSaveData().GetSpawnID() && !DoorTrigger.spawnedAtDoor;
		Debug.Log("Check door override spawn: " + keyId + " " + GameSave.GetSaveData().GetSpawnID() + " " + DoorTrigger.spawnedAtDoor.ToString());

		if(shouldSet){
			if(EnvironmentMeshControl.instance && EnvironmentMeshControl.instance.defaultSceneDoor
			 && EnvironmentMeshControl.instance.defaultSceneDoor.IsUnlockedImmediate()){
				EnvironmentMeshControl.instance.defaultSceneDoor.SetThisDoorAsSaveSpawn();
				return;
			}
			PlayerGlobal.SetSpawnPos(spawnPoint.position, spawnPoint.rotation);
			PlayerGlobal.instance.SetPosition(spawnPoint.position);
		}
	}

	private void FixedUpdate(){
		if(timer > 0.0f){
			timer -= Time.fixedDeltaTime;
		}
	}

	private void OnTriggerEnter(Collider other){
		if(timer > 0.0f && other.gameObject.CompareTag("Player")){
			activate();
		}
	}

	private void activate(){
		Debug.Log("Setting override door: " + keyId);
		GameSave.GetSaveData().SetSpawnPoint(GameSceneManager.GetCurrentSceneName(), keyId);
		GameSave.SaveGameState();
	}

	
}
