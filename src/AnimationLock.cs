/*
 * Plays an Animator transition when the lock opens. If transitionTime is zero or less, it fires a
 * trigger. Otherwise it ramps a float parameter of the same name from 0 to 1 over transitionTime
 * seconds. Either way the component then removes itself.
 */
using UnityEngine;

public class AnimationLock : BaseLock
{
	Animator anim;

	public string unlockTrigger;
	public float transitionTime;
	float tween;

	bool activeTween = false;

	protected override void Start()
	{
		base.Start();
		if(IsUnlocked())
		{
			Destroy(this);
		}
		anim = GetComponent<Animator>();
	}
	protected override void doUnlock()
	{
		base.doUnlock();
		if (anim)
		{
			if(transitionTime <= 0)
			{
				anim.SetTrigger(unlockTrigger);
				Destroy(this);
				return;
			}
			activeTween = true;
		}
	}

	protected override void Update()
	{
		base.Update();

		if(activeTween)
		{
			tween += Time.deltaTime / transitionTime;
			anim.SetFloat(unlockTrigger, tween);
			if(tween >= 1.0f)
			{
				Destroy(this);
			}
		}
	}
}
