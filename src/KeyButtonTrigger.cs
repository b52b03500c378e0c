/*
 * Unlocking this lock also calls Trigger on target, after the base unlock.
 */
using UnityEngine;

public class KeyButtonTrigger : BaseLock
{	
	public ButtonTarget target;

	protected override void doUnlock()
	{
		base.doUnlock();
		
		target.Trigger();
	}
}
