/*
 * Plays a door sound on a live unlock and offers rumble controls. StartRumbleLight or
 * StartRumbleStrong arm a countdown that Update ends with a screen shake of strength 1.0 or 1.4.
 * EndRumble stops the shaking and adds a short shake scaled by power, unless power is 0.1 or less.
 */
using UnityEngine;

public class DoorLock : BaseLock
{
	float waitTime;
	float strength;
	protected override void Start()
	{
		base.Start();
	}
	protected override void forceOpen()
	{
	}
	protected override void doUnlock()
	{
		base.doUnlock();
		SoundEngine.Event("DoorOpen", gameObject);
	}
    protected override void Update()
    {
        base.Update();
		if(waitTime > 0.0f)
		{
			waitTime -= Time.deltaTime;
			if(waitTime <= 0.0f)
			{
				ScreenShake.Shake(strength, 1000, -1.0f, null);
			}
		}
    }

    public void StartRumbleLight(float w)
    {
		waitTime = w;
		strength = 1.0f;
	}

	public void StartRumbleStrong(float w)
	{
		ScreenShake.StopShake();
		waitTime = w;
		strength = 1.4f;
	}
	

	public void EndRumble(float power = 1.0f)
	{
		ScreenShake.StopShake();
		if(power > 0.1f)
			ScreenShake.ShakeXY(4 * power, 8 * power, 12, 0.0f,null);
	}
}
