/*
 * Base for the locks: each frame Update checks the key array and calls Unlock or Lock, whose
 * doUnlock and doLock hooks subclasses override. The check needs all keys active, or any one with
 * useOrSwitch, and invertLock flips the result. On the first Update, doLoadCheck reads key states
 * straight from the save data. If they already open the lock, it marks the lock unlocked without
 * doUnlock and calls forceOpen instead.
 */
using UnityEngine;

public class BaseLock : MonoBehaviour
{
	public BaseKey[] key;
	protected bool isUnlocked = false;

	public bool invertLock;

	public bool useOrSwitch;

	public float baseUnlockDelay;
	protected float unlockDelayTimer;

	protected virtual void Start()
	{
	}

	protected bool doneLoadCheck;

	protected virtual void doLoadCheck()
	{
		if(shouldUnlockImmediate())
		{
			Unlock(true);
			forceOpen();
		}
		doneLoadCheck = true;
	}

	protected virtual void forceOpen()
	{

	}

	protected virtual void Update()
	{
		if (!doneLoadCheck)
		{
			doLoadCheck();
		}

		if(KeysAreUnlocked() != invertLock)
		{
			Unlock();
		}
		else
		{
			Lock();
        }
	}

	protected bool shouldUnlock()
    {
		return (KeysAreUnlocked() != invertLock);
    }
	protected virtual bool shouldUnlockImmediate()
    {
		return (KeysAreUnlockedImmediate() != invertLock);

	}

	public bool IsUnlocked()
	{
		return isUnlocked;
	}

	public bool IsLocked()
    {
		return !isUnlocked;
    }

    public bool KeysAreUnlocked()
    {
		// Null entries are skipped, so an empty or all-null array gives true in AND mode and false
		// in OR mode.
		bool returnValue = true;
		if(useOrSwitch)
		{
			returnValue = false;
			for (int i = 0; i < key.Length; i++)
			{
				if(key[i] != null && key[i].active)
				{
					returnValue = true;
					break;
				}
			}
		}
		else
		{
			for (int i = 0; i < key.Length; i++)
			{
				if (key[i] != null)
				{
					if (!key[i].active)
					{
						returnValue = false;
						break;
					}
				}
			}
		}
		return returnValue;
	}

	public bool KeysAreUnlockedImmediate()
	{
		bool returnValue = true;
		GameSave gameSave = GameSave.GetSaveData();
		if (useOrSwitch)
		{
			returnValue = false;
			for (int i = 0; i < key.Length; i++)
			{
				if (key[i] != null)
				{
					if (gameSave.IsKeyUnlocked(key[i].uniqueId))
					{
						returnValue = true;
						break;
					}
				}
			}
		}
		else
		{
			for (int i = 0; i < key.Length; i++)
			{
				if (key[i] != null)
				{
					if (!gameSave.IsKeyUnlocked(key[i].uniqueId))
					{
						returnValue = false;
						break;
					}
				}
			}
		}
		return returnValue;
	}

	public virtual void Unlock(bool force = false)
	{
		if (!isUnlocked)
		{
			// Unlock must keep being called for baseUnlockDelay seconds before it opens; a 0.5
			// delay at 60 fps needs about 30 calls. Lock resets this count.
			if (!force && unlockDelayTimer < baseUnlockDelay)
			{
				unlockDelayTimer += Time.deltaTime;
				return;
			}

			isUnlocked = true;
			if (!force)
			{
				doUnlock();
			}
		}
	}

	protected virtual void doUnlock()
	{
		
	}

	public void Lock()
	{
		unlockDelayTimer = 0.0f;
		isUnlocked = false;
		doLock();
	}

	protected virtual void doLock()
    {

    }
}
