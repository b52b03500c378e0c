/*
 * On load, if the save has the cutscene key set but not the door key, it sets the door key.
 */
using UnityEngine;

public class HodLodDoorBackup : MonoBehaviour {

	void Awake()
	{
		if (GameSave.GetSaveData().IsKeyUnlocked("deathfreed_cutscene_watched"))
		{
			if (!GameSave.GetSaveData().IsKeyUnlocked("sdoor_LoDfinal"))
			{
				GameSave.GetSaveData().SetKeyState("sdoor_LoDfinal", true, true);
				Debug.Log("Rare fallback unlock LOD boss door");
			}
		}				
	}
}
