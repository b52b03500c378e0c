/*
 * Lock that lights its fire and light when unlocked, after an optional delay. If its keys are
 * already unlocked at Start, it lights at once with no delay. If it becomes locked again, the lamp
 * is put out.
 */
using UnityEngine;

public class LampLock : BaseLock
{
	public GameObject explosion;
	public ParticleSystem fire;
	public Light lightSource;

	public float delay = 0;
	protected override void Start()
	{
		base.Start();

		if (KeysAreUnlocked())
		{
			fire.Play();
			ParticleSystem.MainModule main = fire.main;
			main.playOnAwake = true;
			lightSource.gameObject.SetActive(true);
			baseUnlockDelay = 0f;
			delay = 0f;
			Unlock(true);
		}
	}
	protected override void doUnlock()
	{
		base.doUnlock();
		if (delay <= 0f)
		{
			fullUnlock();	
		}
	}
	protected override void Update()
	{
		base.Update();

		if (IsUnlocked())
		{
			if (delay > 0f)
			{
				delay -= Time.deltaTime;
				if (delay <= 0)
				{
					fullUnlock();
				}
			}
		}
		else
		{
			// The light's active flag serves as the lit marker, so relock runs once per relocking.
			if (lightSource.gameObject.activeSelf)
			{
				relock();	
			}
		}
	}
	private void relock()
	{
		// After a relock, the next unlock goes through Update's countdown and lights 0.1 s later
		// instead of at once.
		delay = 0.1f;
		fire.Stop();
		ParticleSystem.MainModule main = fire.main;
		main.playOnAwake = false;
		lightSource.gameObject.SetActive(false);
	}
	private void fullUnlock()
	{
		explosion.SetActive(true);
		fire.Play();
		ParticleSystem.MainModule main = fire.main;
		main.playOnAwake = true;
		lightSource.gameObject.SetActive(true);
	}
}
