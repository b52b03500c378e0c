/*
 * Derives a key from other keys, checked every physics step. All saved key ids and live BaseKeys
 * must be unlocked, or any one of them with orMode. Once the check passes it calls Unlock, and
 * nothing here locks it again.
 */
using UnityEngine;

public class CombinedKey : BaseKey
{
	public string[] keys;

	public BaseKey[] realKeys;

	public bool orMode;

	private void FixedUpdate()
    {
        if(checkUnlocked())
        {
			Unlock();
        }
    }

	bool checkUnlocked()
    {
		if(orMode)
        {
			for(int i = 0; i < keys.Length; i++)
            {
				if(GameSave.GetSaveData().IsKeyUnlocked(keys[i]))
                {
					return true;
                }
            }
			for (int i = 0; i < realKeys.Length; i++)
			{
				// Null live keys are skipped in both modes.
				if (realKeys[i] != null)
				{
					if (realKeys[i].IsUnlocked())
					{
						return true;
					}
				}
			}
			return false;
		}
		else
        {
			for (int i = 0; i < keys.Length; i++)
			{
				if (!GameSave.currentSave.IsKeyUnlocked(keys[i]))
				{
					return false;
				}
			}

			for (int i = 0; i < realKeys.Length; i++)
			{
				if (realKeys[i] != null)
				{
					if (realKeys[i].IsLocked())
					{
						return false;
					}
				}
			}

			return true;
		}
    }

}
