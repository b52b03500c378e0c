/*
 * Runs a timed race through its child doors. Only the first door is shown at start. Once it is
 * triggered, the timer starts at maxTime and the other doors are turned on and pulsed at
 * pulseInterval, or at fastPulseInterval once fewer than fastPulseUnderTime seconds remain. When
 * time runs out, every door is despawned and the first door's object is reactivated.
 */
using UnityEngine;

public class RaceDoorControl : MonoBehaviour
{
	public float maxTime;
	float timer;
	public float fastPulseUnderTime = 3f;
	public float pulseInterval;
	public float fastPulseInterval;
	RaceDoor[] doors;
	float pulseTimer;

	void Start()
	{
		doors = GetComponentsInChildren<RaceDoor>();
		for (int i = 0; i < doors.Length; i++)
		{
			doors[i].gameObject.SetActive(false);
		}
		if (doors.Length > 0)
		{
			doors[0].TurnOn();
		}
	}

	void FixedUpdate()
	{
		if (timer > 0f)
		{
			timer -= Time.fixedDeltaTime;
			if (timer <= 0f)
			{
				endTimer();
			}
		}
		else
		{
			if (doors.Length > 0)
			{
				if (doors[0].IsTriggered())
				{
					startTimer();
				}
			}
		}
	}

	void Update()
	{
		if (timer > 0f)
		{
			updatePulse();
		}
	}

	void updatePulse()
	{
		pulseTimer -= Time.deltaTime;
		if (pulseTimer <= 0f)
		{
			if (timer < fastPulseUnderTime)
			{
				pulseTimer = fastPulseInterval;
				for (int i = 1; i < doors.Length; i++)
				{
					doors[i].Pulse();
				}
			}
			else
			{
				pulseTimer = pulseInterval;
				for (int i = 1; i < doors.Length; i++)
				{
					doors[i].Pulse();
				}
			}
		}
	}

	void startTimer()
	{
		timer = maxTime;
		for (int i = 1; i < doors.Length; i++)
		{
			doors[i].TurnOn();
		}
	}

	void endTimer()
	{
		for (int i = 0; i < doors.Length; i++)
		{
			doors[i].Despawn();
		}
		if (doors.Length > 0)
		{
			// If the first door was inactive, this runs its OnEnable fade-in.
			doors[0].gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// An empty door list counts as won.
	/// </summary>
	bool checkWin()
	{
		for (int i = 0; i < doors.Length; i++)
		{
			if (!doors[i].IsTriggered())
			{
				return false;
			}
		}
		return true;
	}
}
