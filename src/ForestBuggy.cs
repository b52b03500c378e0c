/*
 * A rope-climbing buggy that carries the player between scenes. It moves in steps: each step
 * starts at stepPoint and advances along direction by stepDistance times moveCurve, less a sag
 * offset. On an outgoing trip, Trigger enables cutscene mode and starts a 2-second timer;
 * loadNextScene then stores doorId and fades to targetScene. In that scene, the buggy whose doorId
 * matches sees the stored id in Awake, starts partway along its rope and pins player and camera
 * for half a second. Its first FixedUpdate then triggers a climb back toward start, where Stop
 * parks it. The rope has three points, and the middle one follows the hand bone chosen by
 * animation events.
 */
using UnityEngine;

public class ForestBuggy : MonoBehaviour {
	
	public string doorId;
	public string targetScene;
	public Transform cameraSpawnPoint;
	Vector3 camSpawnPos;

	public Transform start;
	public Transform ropeStart;

	Vector3 startPos;
	Vector3 endPos;

	public Transform offscreenPos;

	public AnimationCurve moveCurve;

	public float moveStepTime;
	public float stepDistance;
	public float sagDistance = 2;

	float timer;

	Vector3 direction;
	Vector3 stepPoint;

	LineRenderer rope;

	Animator anim;
	bool isMoving;

	public BaseKey startKey;
	public BaseKey fireKey;
	bool offscreen = false;
	bool climbUp = false;

	float idleTimer = 0;

	public GameObject barriers;

	float startFadeTimer = 0;
	bool waitFade = false;

	bool usedOnce = false;

	public bool invertDirection = false;

	float spawnLockTimer = 0;
	bool spawnHere = false;
	public RangedActivationCheck rangeChecker;

	void Awake()
	{
		// Awake runs before Start, so spawnHere is set before Start positions anything; clearing
		// currentTargetDoor consumes the arrival once.
		if (DoorTrigger.currentTargetDoor == doorId) { 
			Debug.Log("Buggy spawn here: " + name);
			spawnHere = true;
			spawnLockTimer = 0.5f;
			DoorTrigger.currentTargetDoor = "";
			DoorTrigger.spawnedAtDoor = true;
		}
	}

	void Start () {
		
		anim = GetComponent<Animator>();

		startPos = start.position;
		if (cameraSpawnPoint)
		{
			camSpawnPos = cameraSpawnPoint.position;
		}
		else
		{
			camSpawnPos = startPos;
		}

		// Points from the rope anchor to the buggy. Positive steps move away from the anchor and
		// out of the scene, and climbUp steps move back.
		direction = transform.position - ropeStart.position;
		direction.Normalize();

		endPos = startPos + direction * 300;

		stepPoint = transform.position;

		rope = GetComponentInChildren<LineRenderer>();
		rope.positionCount = 3;
		rope.SetPosition(0, ropeStart.position);
		rope.SetPosition(2, endPos);
		ropePos = leftHand.position;
		updateRope();

		transform.rotation *= Quaternion.Euler(0,180,0);

		// While fireKey is locked, the buggy waits 70 units out; the idle branch of FixedUpdate
		// triggers its climb once fireKey unlocks.
		if (fireKey)
		{
			if (!fireKey.IsUnlocked())
			{
				offscreen = true;
				transform.position = startPos + direction * 70;
				climbUp = true;
			}
		}

		if (spawnHere)
		{
			climbUp = true;
			offscreen = false;
			transform.position = startPos + direction * 25;

			PlayerGlobal.instance.SetPosition(startKey.transform.position);
			Debug.Log("Set CamPos: " + camSpawnPos);
			CameraMovementControl.instance.SetPosition(camSpawnPos, true);

			if (barriers)
			{
				barriers.SetActive(true);
			}
		}
		else
		{
			if (barriers)
			{
				barriers.SetActive(false);
			}
		}

		
		// stepPoint is raised by sagDistance and then lowered by it, so with timer 0 the buggy
		// stays where it was placed, if moveCurve is 0 there.
		stepPoint = transform.position + Vector3.up * sagDistance;
		transform.position = stepPoint + direction * moveCurve.Evaluate(timer) * stepDistance + Vector3.down * sagDistance;

		if (rangeChecker != null)
		{
			rangeChecker.transform.position = transform.position;
			rangeChecker.enabled = true;
		}
	}	

	bool didInit = false;
	void init()
	{
		// Runs from the first FixedUpdate, after Start has placed the buggy, so an arriving
		// buggy's Trigger starts from its spawn position.
		if (!didInit)
		{
			didInit = true;

			if (spawnHere)
			{
				Trigger();
			}

		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(camSpawnPos, 1);
	}

	bool walkingUp = false;

	/// <summary>
	/// invertDirection swaps which trigger goes with leaving and arriving. walkingUp records
	/// whether "walk" was used, and Anim_SetHand reads it to mirror the hands.
	/// </summary>
	void doWalkAnim(bool walkOutOfScene)
	{
		if (invertDirection)
		{
			if (walkOutOfScene)
			{
				Debug.Log("Buggy walk up");
				anim.SetTrigger("walk");
				walkingUp = true;
			}
			else
			{
				Debug.Log("Buggy walk down");
				anim.SetTrigger("walk_back");
				walkingUp = false;
			}
		}
		else
		{
			if (!walkOutOfScene)
			{
				Debug.Log("Buggy walk up2");
				anim.SetTrigger("walk");
				walkingUp = true;
			}
			else
			{
				Debug.Log("Buggy walk down2");
				anim.SetTrigger("walk_back");
				walkingUp = false;
			}
		}

	}

	public void Trigger()
	{
		Debug.Log("Buggy trigger: " + isMoving.ToString());
		if (!isMoving)
		{			
			usedOnce = true;
			if (climbUp)
			{
				doWalkAnim(false);
			}
			else
			{
				doWalkAnim(true);
				CameraMovementControl.instance.SetCutsceneMode(true);
				if (barriers)
				{
					barriers.SetActive(true);
				}
				// FixedUpdate counts this down, then calls loadNextScene.
				startFadeTimer = 2;
				waitFade = true;
			}
			
			isMoving = true;
			
			if (!spawnHere)
			{
				SoundEngine.Event("BuggyEnter", gameObject);
			}
		}
	}

	public void Stop()
	{
		if (isMoving)
		{
			Debug.Log("STOP BUGGY");
			anim.SetTrigger("idle");
			// Pauses key checks for one second after parking.
			idleTimer = 1;
			timer = 0;
			stepPoint = transform.position + (Vector3.up * sagDistance);
			isMoving = false;
			offscreen = false;
			climbUp = false;

			if (barriers)
			{
				barriers.SetActive(false);
			}

			if (spawnHere)
			{
				spawnHere = false;
				CameraMovementControl.instance.SetCutsceneMode(false);
			}

			SoundEngine.Event("BuggyPark", gameObject);
		}
	}

	void FixedUpdate () {
		init();

		if (isMoving)
		{
			// With moveStepTime 2 and a 0.02 s fixed step, timer gains 0.01 per tick, so a step
			// takes 100 ticks. On wrap, the next step starts from the current position.
			timer += Time.fixedDeltaTime / moveStepTime;
			if (timer >=1)
			{
				timer--;
				stepPoint = transform.position + (Vector3.up * sagDistance);
			}

			float m = 1;

			if (climbUp)
			{
				m = -1;
				if (Vector3.Distance(transform.position, startPos) < 2)
				{
					climbUp = false;
					// Clearing usedOnce lets the idle key check send the buggy off again.
					if (!spawnHere) { 
						usedOnce = false;
					}
					Stop();
				}
			}
			transform.position = stepPoint + direction * m * moveCurve.Evaluate(timer) * stepDistance + Vector3.down * sagDistance;
		}
		else
		{
			if (idleTimer > 0)
			{
				idleTimer -= Time.fixedDeltaTime;
			}
			else
			{
				// A startKey triggers once per unlock, and usedOnce is reset when the key locks
				// again. Without a startKey, the buggy triggers whenever usedOnce is false.
				if (startKey != null)
				{
					if (startKey.IsUnlocked())
					{
						if (!usedOnce)
						{
							Trigger();						
						}
					}
					else
					{
						usedOnce = false;
					}
				}
				else
				{
					if (!usedOnce)
					{
						Trigger();
					}
				}
				
				if (offscreen)
				{
					if (fireKey && fireKey.IsUnlocked())
					{
						Trigger();
					}
				}
				
			}
		}

		if (startFadeTimer > 0)
		{
			startFadeTimer -= Time.fixedDeltaTime;
			if (startFadeTimer <= 0)
			{
				loadNextScene();
			}
		}

		// For 0.5 s after arrival, the player and camera are re-pinned every tick.
		if (spawnLockTimer > 0)
		{
			PlayerGlobal.instance.SetPosition(startKey.transform.position);
			CameraMovementControl.instance.SetPosition(camSpawnPos, true);

			spawnLockTimer -= Time.fixedDeltaTime;
		}
	}

	void loadNextScene()
	{
		DoorTrigger.currentTargetDoor = doorId;
		SoundEngine.Event("SceneExit", gameObject);
		GameSceneManager.LoadSceneFadeOut(targetScene, 2f);
		ScreenFade.instance.SetColor(Color.black, false);
		ScreenFade.instance.FadeOut(2, true);
	}

	/// <summary>
	/// Runs after animation has moved the hand bones this frame.
	/// </summary>
	void LateUpdate()
	{
		updateRope();
	}

	public Transform leftHand;
	public Transform rightHand;
	Transform currentHandBone;

	Vector3 ropePos;
	void updateRope()
	{		
		if (currentHandBone != null)
		{			
			// Eases at 15 times deltaTime, which smooths the switch between hands.
			ropePos = Vector3.Lerp(ropePos, currentHandBone.position, Time.deltaTime * 15);			
		}
		else
		{
			ropePos = transform.position;
		}
		rope.SetPosition(1, ropePos);
	}	

	public void Anim_SetHand(int value)
	{
		
		SoundEngine.Event("BuggyGrab", gameObject);
		if (walkingUp)
		{
			currentHandBone = value == 0 ? rightHand : leftHand;
		}
		else
		{
			currentHandBone = value == 0 ? leftHand : rightHand;
		}
	}

	public void Anim_HalfGrab()
	{
		SoundEngine.Event("BuggyPreGrab", gameObject);
	}
}
