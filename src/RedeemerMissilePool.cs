/*
 * Round-robin pool of the RedeemerMissile children, all deactivated at Start. SpawnMissile moves
 * the next slot to pos, activates it and throws it at target. When more missiles are needed than
 * there are children, the oldest one is re-thrown from its new position.
 */
using UnityEngine;

public class RedeemerMissilePool : MonoBehaviour
{
	private RedeemerMissile[] missileList;
	private int index = 0;

	// Start is called before the first frame update
	void Start()
	{
		missileList = GetComponentsInChildren<RedeemerMissile>();
		for (int i = 0; i < missileList.Length; i++)
		{
			missileList[i].gameObject.SetActive(false);
		}
	}

	public void SpawnMissile(Vector3 pos, Vector3 target)
	{
		if (missileList[index])
		{
			missileList[index].transform.position = pos;
			missileList[index].gameObject.SetActive(true);
			missileList[index].ThrowAt(target);
		}
		// The index advances even when the slot was destroyed, so that spawn is simply skipped.
		index++;
		if (index >= missileList.Length)
		{
			index = 0;
		}
	}

	public void KillMissiles()
	{
		for (int i = 0; i < missileList.Length; i++)
		{
			if (missileList[i])
			{
				missileList[i].gameObject.SetActive(false);
			}
		}
	}
}
