/*
 * A lock that tracks every instance in a static list so ResetAll can call forceReset on each one.
 * Start records another BaseLock on the same object as finishedLock, keeping the last one found if
 * there are several. Unlocking marks it as playing, and CheckLock only writes log messages.
 */
using UnityEngine;
using DG.Tweening;
using static PlatformDualSplineFollow;
using System.Collections.Generic;


public class SplineMoveLock : BaseLock
{
	static List<SplineMoveLock> moveLockList = new List<SplineMoveLock>();
	public bool pauseOnly;

	BaseLock finishedLock;
	bool playing;


	void Awake()
	{
		moveLockList.Add(this);
	}

	void OnDestroy()
	{
		moveLockList.Remove(this);
	}

	public static void ResetAll()
	{
		for (int i = 0; i < moveLockList.Count; i++)
		{
			moveLockList[i].forceReset();
		}
	}

	protected override void Start()
	{
		base.Start();
		var temp = GetComponents<BaseLock>();
		for(int i = 0 ; i < temp.Length ; i ++)
        {
			if(temp[i] != this)
            {
				finishedLock = temp[i];
            }
        }
	}

	protected override void doUnlock()
	{
		base.doUnlock();
		if (!playing || !pauseOnly)
		{
			playing = true;
		}
	}

	public void CheckLock()
	{
		Debug.Log("CHECK LOCK:");
		if (gameObject.activeInHierarchy)
		{
			// if the object has been activated
			//  and this is a lock
			//  or is a finished lock and active
			if (IsLocked() || (finishedLock != null && finishedLock.IsUnlocked()))
			{
				Debug.Log("STOP");
			}
		}
	}

	void forceReset()
	{
	}
}
