/*
 * A lock-driven component that plays this object's particle system when it unlocks. At Start it
 * unlocks at once if the key state differs from invertLock. doUnlock does nothing until an Update
 * has seen unlockDelayTimer at or below zero.
 */
using UnityEngine;

public class ParticlePulse : BaseLock
{
	ParticleSystem pSys;
	bool canPulseParticles;
	protected override void Start()
	{
		base.Start();
		pSys = GetComponent<ParticleSystem>();
		// Unlocks immediately when the key state differs from invertLock.
		if (KeysAreUnlocked() != invertLock)
		{
			Unlock(true);
		}
	}
	protected override void Update()
	{
		base.Update();
		if (unlockDelayTimer <= 0f)
		{
			canPulseParticles = true;
		}
	}
	protected override void doUnlock()
	{
		// While canPulseParticles is false, neither base.doUnlock nor the particle play runs.
		if (canPulseParticles)
		{
			Debug.Log("particleSmoke");
			base.doUnlock();
			if (pSys)
			{
				pSys.Play();
			}
		}
	}
}
