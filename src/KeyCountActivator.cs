/*
 * On each enable, reads the saved count for countKeyId and activates only the object whose index
 * equals it, deactivating the rest. A count of 2 shows objects[2], and a count past the array end
 * leaves all of them off.
 */
using UnityEngine;

public class KeyCountActivator : MonoBehaviour
{
	public string countKeyId;

	public GameObject[] objects;

	int oldKeyCount = -1;

    void OnEnable()
    {
		Debug.Log("ENABLED");
		if(GameSave.currentSave != null)
		{
			int keyCount = GameSave.currentSave.GetCountKey(countKeyId);
			Debug.Log("KeyCount: " + countKeyId + " count: " + keyCount);
			if(keyCount != oldKeyCount)
			{
				for(int i = 0; i < objects.Length;i++)
				{
					objects[i].SetActive(i == keyCount);
				}
			}
		}
    }
}
