/*
 * Animates a door toward doorEndPos when a BaseLock among the children changes state. With
 * lockOnLoad, Update waits until startKey unlocks while the lock is still locked, then plays the
 * lock animation, optionally moving the player and focusing a child SwitchCamera. Once the lock
 * unlocks, it waits unlockDelay plus one more second, then plays the unlock animation. A blocker
 * object is moved between the World and EnemyBlocker layers.
 */
using UnityEngine;

public class KillDoor : MonoBehaviour
{
	public bool lockOnLoad;
	public bool useCameraOnLock;
	public bool useCameraOnUnlock;
	public bool overheadCamera;
	
	public float lockTime = 1f;
	public float unlockTime = 1f;
	public float screenFadeTime = 0.4f;
	public AnimationCurve lockCurve;
	public AnimationCurve unlockCurve;
	
	public Vector3 doorEndPos;
	public Transform playerSpawnPos;
	
	public GameObject blocker;
	
	public float unlockDelay;
	public BaseKey startKey;
	
	SwitchCamera theCamera;
	/// <summary>
	/// Shared progress of whichever animation runs. It is reset to 0 at each animation start and
	/// set to 1 when one finishes.
	/// </summary>
	float tween = 1f;
	
	BaseLock lockComponent;
	private DoorLock doorObject;
	
	private bool initialised;
	private bool lockDoor;
	
	private bool locking;
	private bool unlocking;
	
	private bool shouldLock;
	private float waitTimer;
	
	private bool switchToNormalCamera;
	private bool doneUnlock;
	private bool doneLock;
	private bool started;

	private void init()
	{
		if(!initialised)
		{
			initialised = true;
			theCamera = GetComponentInChildren<SwitchCamera>();
			lockComponent = GetComponentInChildren<BaseLock>();
			doorObject = GetComponentInChildren<DoorLock>();
		}
	}
	
	private void Start()
	{
		init();
		
		if(lockOnLoad && lockComponent.IsLocked())
		{
			if(doorObject) doorObject.transform.localPosition = doorEndPos;
		}

		// An already unlocked lock marks both sequences done and parks the door, so loading a
		// solved room replays nothing.
		if(lockComponent.IsUnlocked())
		{
			doneLock = true;
			doneUnlock = true;
			if(doorObject) doorObject.transform.localPosition = doorEndPos;
		}
	}
	
	private void Update()
	{
		if(!started)
		{
			if(lockComponent.IsLocked() && lockOnLoad)
			{
				if(startKey.IsUnlocked())
				{
					started = true;			
					shouldLock = true;
				}
			}
		}
		
		if(shouldLock && lockComponent.IsLocked() && !locking)
		{
			Debug.Log("START LOCKING");
			startLockAnimation();
		}
		
		if(locking)
		{
			// With lockTime 2, tween advances half a unit per second, so locking takes two
			// seconds. fullyLocked sets tween to 1 before the position is written, so the last
			// frame uses the curve's end value.
			tween += Time.deltaTime/lockTime;
			if(tween >= 1f)
				fullyLocked();
			if(doorObject) doorObject.transform.localPosition = doorEndPos*lockCurve.Evaluate(tween);
		}
		else if(unlocking)
		{
			tween += Time.deltaTime/unlockTime;
			if(tween >= 1f)
				fullyUnlocked();
			if(doorObject) doorObject.transform.localPosition = doorEndPos*unlockCurve.Evaluate(tween);
		}
		else if(!doneUnlock)
		{
			if(!lockComponent.IsLocked())
			{
				if(unlockDelay > 0)
					unlockDelay -= Time.deltaTime;
				else
					startUnlockAnimation();
			}
		}
		
		// The one-second wait set by startUnlockAnimation ends here, starting the unlock tween and
		// the optional camera focus.
		if(waitTimer > 0f)
		{
			waitTimer -= Time.deltaTime;
			if(waitTimer <= 0f)
			{
				unlocking = true;
				tween = 0f;
				
				if(!overheadCamera && useCameraOnUnlock)
					theCamera.GainFocus(0.0f, 0f);
			}
		}
	}
	
	void startLockAnimation()
	{
		Debug.Log("START LOCK ANIMATION");
		
		doneLock = true;
		locking = true;
		tween = 0f;
				
		if(!overheadCamera)
		{
			if(useCameraOnLock)
			{
				PlayerGlobal.instance.SetPosition(playerSpawnPos.position);
				PlayerGlobal.instance.transform.rotation = playerSpawnPos.rotation;

				theCamera.GainFocus(0f, 0f);
			}
		}
		
		if(blocker)
		{
			blocker.layer = LayerMask.NameToLayer("World");
			Debug.Log("LAYER: " + LayerMask.LayerToName(blocker.layer));
		}
	}
	
	void startUnlockAnimation()
	{	
		doneUnlock = true;
		waitTimer = 1f;
		
		if(blocker)
		{
			blocker.layer = LayerMask.NameToLayer("EnemyBlocker");
		}
	}
	
	void fullyLocked()
	{
		locking = false;
		shouldLock = false;
		tween = 1f;
		
		shouldLock = false;
		
		ScreenShake.ShakeXY(4f, 20f, 12, 0f);
		if(!overheadCamera && useCameraOnLock)
			theCamera.LoseFocus(0.4f, 1f);
		
	}
	
	void fullyUnlocked()
	{
		unlocking = false;
		tween = 1f;
		
		ScreenShake.ShakeXY(2f, 8f, 8, 0f);
		if(!overheadCamera && useCameraOnUnlock)
			theCamera.LoseFocus(0.4f, 1f);
	}
}
