/*
 * Flips the key between locked and unlocked every maxTime seconds of physics time, counting only
 * while startKey is unset or unlocked.
 */
using UnityEngine;

public class TimedToggleKey : BaseKey
{
	public BaseKey startKey;
	public float maxTime;
	float timer;

	void FixedUpdate()
	{
		if (startKey == null || startKey.IsUnlocked())
		{
			updateToggleTimer();
		}
	}

	void updateToggleTimer()
	{
		timer += Time.fixedDeltaTime;
		if (timer > maxTime)
		{
			timer -= maxTime;
			if (IsLocked())
			{
				Unlock();
			}
			else
			{
				Lock();
			}
		}
	}
}
