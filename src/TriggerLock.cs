/*
 * When unlocked, runs the base unlock, then sends DoActivateTrigger to each receiveSignal object
 * through SendMessage.
 */
using UnityEngine;

public class TriggerLock : BaseLock
{
	public GameObject[] receiveSignal;

	protected override void doUnlock()
	{
		base.doUnlock();
		for (int i = 0; i < receiveSignal.Length; i++)
		{
			receiveSignal[i].SendMessage("DoActivateTrigger");
		}
	}
}
