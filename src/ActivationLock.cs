/*
 * Sets every listed GameObject active or inactive, to match turnOn, once the keys open the lock.
 * This happens at Start when onLoadOnly is set, through the BaseLock unlock path otherwise, or on
 * disable when checkOnDisable is set. With immediateKeyChecks, Start reads key state from the save
 * data instead of from the live keys.
 */
using UnityEngine;

public class ActivationLock : BaseLock
{
	public GameObject[] objectList;
	public bool turnOn = false;
	public bool onLoadOnly;
	public bool checkOnDisable;
	public bool immediateKeyChecks;

	public bool ignoreKeyIds;
    private void OnDisable()
    {
       if(checkOnDisable)
		{
			if (KeysAreUnlocked())
			{
				for (int i = 0; i < objectList.Length; i++)
				{
					if (objectList[i] != null)
					{
						objectList[i].SetActive(turnOn);
					}
				}
			}
		}
    }
    protected override void Start()
	{
		base.Start();

		bool unlocked = false;

		if(immediateKeyChecks)
		{
			unlocked = KeysAreUnlockedImmediate();
		}
		else
		{
			unlocked = KeysAreUnlocked();
		}

		if (unlocked && onLoadOnly)
		{
			for (int i = 0; i < objectList.Length; i++)
			{
				if (objectList[i] != null)
				{
					objectList[i].SetActive(turnOn);
				}
			}
		}
	}
	protected override void doUnlock()
	{
		if (!onLoadOnly)
		{
			Debug.Log("UNLOCK ACTIVATION LOCK");
			for (int i = 0; i < objectList.Length; i++)
			{
				if (objectList[i] != null)
				{
					Debug.Log("TurnOn: " + objectList[i].name);
					objectList[i].SetActive(turnOn);
				}
			}
		}
	}
	protected override void forceOpen()
	{
		base.forceOpen();
		doUnlock();
	}

	protected override bool shouldUnlockImmediate()
    {
		// With ignoreKeyIds the load check never unlocks, so forceOpen and doUnlock are not run at
		// load.
		if(ignoreKeyIds)
		{
			return false;
		}
        return (KeysAreUnlockedImmediate() != invertLock);
    }
}
