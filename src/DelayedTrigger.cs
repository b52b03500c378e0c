/*
 * Once its lock opens, counts delayTime down and sends Trigger to target once; if the keys are
 * already unlocked at start, it disables itself.
 */
using UnityEngine;

public class DelayedTrigger : BaseLock {

	public float delayTime;
	public GameObject target;

	override protected void Start()
	{
		base.Start();
		if(KeysAreUnlocked())
			enabled = false;
	}

	private void FixedUpdate()
	{
		if(IsUnlocked())
		{
			if(delayTime > 0)
			{
				delayTime -= Time.deltaTime;
				if(delayTime <= 0)
					target.SendMessage("Trigger");
			}
		}
	}
}
