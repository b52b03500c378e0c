/*
 * Shows a pulsing glow on a hub or tutorial shortcut door while any listed key, seed drop, plant
 * or truth key is still missing from the save, provided "c_loddead" is unlocked. Otherwise Start
 * deactivates the object, so Update and the mesh lookup run only for a door that glows.
 */
using UnityEngine;

public class DoorSecretGlow : MonoBehaviour {
	public ShortcutDoor masterDoor;
	public string[] keysToCheck;
	public string[] seedsToCheck;
	public string[] plantsToCheck;
	public string[] truthKeysToCheck;

	private MeshRenderer thisMesh;


	private float glowSine;
	private float glowSineSpeed = 1.0f;
	// Use this for initialization
	void Start () {
		


		if(!(masterDoor != null && (masterDoor.hubDoor ||masterDoor.keyId == "sdoor_tutorial")) || 
			!GameSave.GetSaveData().IsKeyUnlocked("c_loddead")){
			gameObject.SetActive(false);
			return;
		}
		if(!isSecretLeft()){
			gameObject.SetActive(false);
			return;
		}
		thisMesh = GetComponent<MeshRenderer>();
	}
	
	// Update is called once per frame
	void Update () {
		glowSine += Time.deltaTime * glowSineSpeed;
		// Alpha swings between 0.5 and 0.7 around 0.6; glowSine grows one radian per second, so a
		// full cycle takes about 6.3 seconds.
		thisMesh.material.SetFloat("_Alpha", 0.6f + Mathf.Sin(glowSine) * 0.1f);
		
	}

	private bool isSecretLeft(){
		for(int i = 0; i < keysToCheck.Length; i++){
			if(keysToCheck[i] != "" && missingKey(keysToCheck[i])){
				return true;
			}
		}
		for(int i = 0; i < seedsToCheck.Length; i++){
			// Seeds are checked by their drop key, so "x" is looked up as "drop_x"; empty entries
			// are skipped in every list.
			if(seedsToCheck[i] != "" && missingKey("drop_" + seedsToCheck[i])){
				return true;
			}
		}
		for(int i = 0; i < plantsToCheck.Length; i++){
			if(plantsToCheck[i] != "" && missingKey(plantsToCheck[i])){
				return true;
			}
		}
		for(int i = 0; i < truthKeysToCheck.Length; i++){
			if(truthKeysToCheck[i] != "" && missingKey(truthKeysToCheck[i])){
				return true;
			}
		}
		return false;
	}

	private bool missingKey(string keyid){
		if(!GameSave.GetSaveData().IsKeyUnlocked(keyid)){
			Debug.Log("Missing Key: " + keyid);
			return true;
		}
		return false;
	}
}
