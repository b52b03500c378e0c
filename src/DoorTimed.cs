/*
 * Moves the object carrying the child BaseLock between its local origin and doorEndPos, sampling
 * lockCurve or unlockCurve whenever the lock changes state. FixedUpdate starts the animation,
 * Update advances tween and places the door, and fullyLocked or fullyUnlocked end it with a screen
 * shake. doneLock and doneUnlock stop an animation from restarting until the state flips, and init
 * marks the door as locked so a locked lock does not animate at start. The blocker sits on the
 * World layer while locked and on EnemyBlocker while unlocked.
 */
using UnityEngine;

public class DoorTimed : MonoBehaviour
{
	public AnimationCurve lockCurve;
	public AnimationCurve unlockCurve;
	public Vector3 doorEndPos;

	public Transform playerSpawnPos;

	BaseLock lockComponent;

	public float lockTime = 1.0f;
	public float unlockTime = 1.0f;

	float tween = 1.0f;

	bool initialised = false;

	GameObject doorObject;

	public GameObject blocker;

	bool lockDoor;

	bool locking;
	bool unlocking;

	bool switchToNormalCamera;

	bool doneUnlock;
	bool doneLock;

	void init()
	{
		if(!initialised)
		{
			initialised = true;
			lockComponent = GetComponentInChildren<BaseLock>();
			doorObject = lockComponent.gameObject;
			fullyLocked();

		}
	}

	private void Start()
	{
		init();
	}

	private void FixedUpdate()
	{
		if(lockComponent.IsLocked() && !locking && !doneLock)
		{
			Debug.Log("START LOCKING");
			startLockAnimation();
		}
		else if (lockComponent.IsUnlocked() && !unlocking && !doneUnlock)
		{
			Debug.Log("START UNLOCK");
			startUnlockAnimation();
		}
	}

    private void Update()
    {
		if (locking)
		{
			tween += Time.deltaTime / lockTime;

			if (tween >= 1.0f)
			{
				fullyLocked();
			}

			doorObject.transform.localPosition = doorEndPos * lockCurve.Evaluate(tween);

		}
		else if (unlocking)
		{
			tween += Time.deltaTime / unlockTime;
			if (tween >= 1.0f)
			{
				fullyUnlocked();
			}
			doorObject.transform.localPosition = doorEndPos * unlockCurve.Evaluate(tween);
		}
	}

	void startLockAnimation()
	{
		Debug.Log("START LOCK ANIMATION");
		doneUnlock = false;
		doneLock = true;
		locking = true;
		unlocking = false;
		tween = 0.0f;
		if(blocker)
        {
			blocker.layer = LayerMask.NameToLayer("World");
			Debug.Log("LAYER: " + LayerMask.LayerToName(blocker.layer));
		}
	}

	void startUnlockAnimation()
	{
		doneUnlock = true;
		doneLock = false;
		unlocking = true;
		locking = false;
		tween = 0.0f;
		if (blocker)
		{
			blocker.layer = LayerMask.NameToLayer("EnemyBlocker");
		}
	}

	void fullyLocked()
	{
		locking = false;
		tween = 1.0f;
		doneLock = true;
		ScreenShake.ShakeXY(4, 20, 12, 0.0f, null);
	}

	void fullyUnlocked()
    {
		unlocking = false;
		tween = 1.0f;
		doneUnlock = true;
		ScreenShake.ShakeXY(2, 8, 8, 0.0f, null);
	}
}
