/*
 * Sets the listed objects to turnOn when the lock opens. With onLoadOnly this happens once at
 * Start, if the live keys are already unlocked; otherwise it happens through doUnlock and
 * forceOpen.
 */
using UnityEngine;

public class DecisionLock : BaseLock
{
	public GameObject[] objectList;
	public bool turnOn = false;
	public bool onLoadOnly;
	protected override void Start()
	{
		base.Start();
		if(KeysAreUnlocked() && onLoadOnly)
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
}
