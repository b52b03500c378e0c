/*
 * Plays sound ids from animation events and skips an id equal to the previous one, unless the id
 * is listed in repeatable.
 */
using UnityEngine;

public class AnimPlaySound : MonoBehaviour
{
	public string[] repeatable;
	private string lastId;

	public void PlaySound(string id)
	{
		if (isRepeatable(id) || id != lastId)
		{
			lastId = id;
			SoundEngine.Event(id, gameObject);
		}
	}

	bool isRepeatable(string id)
	{
		for (int i = 0; i < repeatable.Length; i++)
		{
			if (repeatable[i] == id)
			{
				return true;
			}
		}
		return false;
	}
}
