/*
 * Pounds the boss's left fist by driving the height of the arm's ArmIKTarget. raiseFist makes
 * leftPoundPercent ease toward 1. slamFist drops it by 8 per second, and on reaching 0 it stops
 * and shakes the screen once. Every frame the height is set to the percent times 14.
 */
using UnityEngine;

public class ForestSpiritBoss : MonoBehaviour 
{
	public RootMotion.FinalIK.CCDIK leftArm;
	Animator leftAnim;
	ArmIKTarget leftTarget;
	float leftPoundPercent = 0;
	bool raiseFistLeft = false;
	bool slamFistLeft = false;

	void Start()
	{
		leftAnim = leftArm.GetComponent<Animator>();
		leftTarget = leftArm.solver.target.gameObject.GetComponent<ArmIKTarget>();
	}

	void Update()
	{
		if (raiseFistLeft)
		{
			leftPoundPercent += (1 - leftPoundPercent) * Time.deltaTime * 3;
		}
		if (slamFistLeft)
		{
			leftPoundPercent -= Time.deltaTime * 8;
			if (leftPoundPercent <= 0)
			{
				leftPoundPercent = 0;
				slamFistLeft = false;
				ScreenShake.ShakeXY(2f, 10, 8);
			}
		}

		leftTarget.height = leftPoundPercent * 14f;
	}

	void raiseFist()
	{
		raiseFistLeft = true;
	}

	void slamFist()
	{
		slamFistLeft = true;
		raiseFistLeft = false;
	}
}
