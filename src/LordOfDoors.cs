/*
 * Runs a boss as a state machine on top of _BOSS. Each physics step, FixedUpdate refreshes the
 * vector to the player and counts stateTimer down. SetState gives each state its timer and
 * start-up action, and chooseAction picks the next state from currentPhase and the player's
 * distance. When EndPhase is called, the boss walks to that phase's door, is moved to the next
 * spawn point and goes Idle. HitCheckPoint teleports the boss along a chase route during phase
 * index 2.
 */
using UnityEngine;

public class LordOfDoors : _BOSS 
{
	public LordDoor[] doorList;
	public Transform[] spawnPoints;
	public Transform[] chaseTeleportPoints;

	public Transform weapon;
	public Transform weaponHitbox;

	public GameObject slamPrefab;
	public GameObject weaponThrowPrefab;
	public GameObject attackDoorPrefab;
	public GameObject attackArmDoorPrefab;
	public GameObject attackShootDoorPrefab;
	public GameObject attackLaserDoorPrefab;

	int currentPhase = 0;
	LordDoor targetDoor;

	float shootDoorDelay = 0;
	int shootDoorCount = 0;

	float backStepSpeed = 2000;

	Vector3 pDiff;
	Vector3 pVector;
	float pDist;

	Boomerang currentBoomerang;

	protected override void Start() 
	{
		base.Start();
		control.SetDefaultRotationOffset(0);
		pDiff = PlayerGlobal.instance.transform.position - transform.position;
		pVector = pDiff.normalized;
		pDist = pDiff.magnitude;
		chooseAction();
	}

	void FixedUpdate() 
	{
		pDiff = PlayerGlobal.instance.transform.position - transform.position;
		pVector = pDiff.normalized;
		pDist = pDiff.magnitude;
		// stateTimer can go slightly below zero here; every state tests it with <= 0.
		if (stateTimer > 0)
		{
			stateTimer -= Time.fixedDeltaTime;
		}
		switch(GetState())
		{
			case AI_Brain.AIState.Idle:
				updateIdle();
				break;
			case AI_Brain.AIState.Chase:
				chasePlayer();
				break;
			case AI_Brain.AIState.TeleportOut:
				moveThroughDoor();
				break;
			case AI_Brain.AIState.Attack:
				if (stateTimer <= 0)
				{
					chooseAction();
				}
				break;
			// A wind-up of one second (set in SetState) turns the boss toward the player and tilts
			// the weapon back before the slam.
			case AI_Brain.AIState.PrepSwordSlam:
				rotateToPlayer(5f);
				weapon.localRotation = Quaternion.Lerp(weapon.localRotation, Quaternion.Euler(-20,0,0), Time.fixedDeltaTime * 5);
				if (stateTimer <= 0)
				{
					SetState(AI_Brain.AIState.SwordSlam);
				}
				break;
			case AI_Brain.AIState.SwordSlam:
				if (stateTimer <= 0)
				{
					weapon.localRotation = Quaternion.Euler(-20,0,0);
					chooseAction();
				}
				break;
			case AI_Brain.AIState.Shoot:
				// Three doors are spawned, 0.1 s and then 0.15 s apart. After that, the state
				// waits out the rest of its 3-second timer.
				if (shootDoorCount < 3)
				{
					if (shootDoorDelay > 0)
					{
						shootDoorDelay -= Time.fixedDeltaTime;
						if (shootDoorDelay <= 0)
						{
							spawnShootDoor();
						}
					}
				}
				else
				{
					if (stateTimer <= 0)
					{
						chooseAction();
					}
				}
				break;
			case AI_Brain.AIState.Throw:
				rotateToPlayer(6f);
				// Unity's == null is also true once the Boomerang has been destroyed, so the throw
				// ends on its return or after 3 seconds.
				if (stateTimer <= 0 || currentBoomerang == null)
				{
					weapon.gameObject.SetActive(true);
					chooseAction();
				}
				break;
			case AI_Brain.AIState.BackStep:
				updateBackStep();
				// The back step's one-second timer comes from startBackStep, because SetState has
				// no case for BackStep.
				if (stateTimer <= 0)
				{
					control.enabled = true;
					SetState(AI_Brain.AIState.Attack);
				}
				break;
			case AI_Brain.AIState.Laser:
				if (stateTimer <= 0)
				{
					chooseAction();
				}
				break;
		}
	}

	int attackCount = 0;

	public override bool SetState(AI_Brain.AIState newState)
	{
		// Timers and side effects apply only when the base accepted the state change.
		bool v = base.SetState(newState);
		if (v)
		{
			switch(newState)
			{
				case AI_Brain.AIState.Chase:
					stateTimer = 4;
					break;
				case AI_Brain.AIState.PrepSwordSlam:
					attackCount++;
					stateTimer = 1;
					break;
				case AI_Brain.AIState.SwordSlam:
					weapon.localRotation = Quaternion.Euler(130, 0,0);
					if (slamPrefab)
					{
						Instantiate(slamPrefab, weaponHitbox.position, Quaternion.Euler(-90, 0,0));
					}
					stateTimer = 1;
					break;
				case AI_Brain.AIState.Attack:
					stateTimer = 2;
					// Spawns one arm door next to the player; the boss waits 2 seconds before
					// choosing again.
					startDoorPunch();
					break;
				case AI_Brain.AIState.Shoot:
					stateTimer = 3;
					shootDoorDelay = 0.1f;
					shootDoorCount = 0;
					break;
				case AI_Brain.AIState.Throw:
					attackCount++;
					pathfinder.StopMovement();
					weapon.gameObject.SetActive(false);
					stateTimer = 3f;
					throwWeapon();
					break;
				case AI_Brain.AIState.Laser:
					stateTimer = 2.5f;
					spawnLaserDoor();
					break;
			}
		}
		return v;
	}

	void chooseAction()
	{
		// In phase index 2, nothing is chosen until a checkpoint has been hit, so the current
		// state is left as it is.
		if (currentPhase == 2)
		{
			if (currentPhase3checkpointId > 0)
			{
				phase3_chooseAction();
			}
		}
		else if (currentPhase == 1)
		{
			phase2_chooseAction();
		}
		else if (currentPhase == 3)
		{
			phase4_chooseAction();
		}
		else if (currentPhase == 4)
		{
			phase4_chooseAction();
		}
		else if (currentPhase == 5)
		{
			phase4_chooseAction();
		}
		else
		{
			phase1_chooseAction();
		}
	}

	/// <summary>
	/// Within 5 units, the boss slams up to three times and then backs away. Farther out,
	/// Random.Range(0,100) gives 0–99: 30% Throw, 20% door punch, 50% Chase.
	/// </summary>
	void phase1_chooseAction()
	{
		if (pDist < 5)
		{
			if (attackCount < 3)
			{
				SetState(AI_Brain.AIState.PrepSwordSlam);
			}
			else
			{
				attackCount = 0;
				startBackStep();
			}
		}
		else
		{
			int i = Random.Range(0, 100);
			if (i < 30)
			{
				SetState(AI_Brain.AIState.Throw);
			}
			else if (i < 50)
			{
				SetState(AI_Brain.AIState.Attack);
			}
			else
			{
				SetState(AI_Brain.AIState.Chase);
			}
		}
	}

	/// <summary>
	/// Like phase 1, but it backs away after two slams only 30% of the time; the other 70% it
	/// switches to Shoot.
	/// </summary>
	void phase2_chooseAction()
	{
		if (pDist < 5)
		{
			if (attackCount < 2)
			{
				SetState(AI_Brain.AIState.PrepSwordSlam);
			}
			else
			{
				attackCount = 0;
				if (Random.Range(0, 100) < 30)
				{
					startBackStep();
				}
				else
				{
					SetState(AI_Brain.AIState.Shoot);
				}
			}
		}
		else
		{
			int i = Random.Range(0, 100);
			if (i < 30)
			{
				SetState(AI_Brain.AIState.Throw);
			}
			else if (i < 50)
			{
				SetState(AI_Brain.AIState.Attack);
			}
			else
			{
				SetState(AI_Brain.AIState.Chase);
			}
		}
	}

	/// <summary>
	/// The reset count and the Idle state are set first, then a laser door opens every 2.5 seconds.
	/// </summary>
	void phase3_chooseAction()
	{
		attackCount = 0;
		SetState(AI_Brain.AIState.Idle);
		SetState(AI_Brain.AIState.Laser);
	}

	/// <summary>
	/// Close in: one slam, then 10% back step, 40% Shoot, 50% Laser. Far off: 30% Throw, 20% Laser,
	/// 50% Chase.
	/// </summary>
	void phase4_chooseAction()
	{
		if (pDist < 5)
		{
			if (attackCount < 1)
			{
				SetState(AI_Brain.AIState.PrepSwordSlam);
			}
			else
			{
				attackCount = 0;
				int i = Random.Range(0, 100);
				if (i < 10)
				{
					startBackStep();
				}
				else if (i < 50)
				{
					SetState(AI_Brain.AIState.Shoot);

				}
				else
				{
					SetState(AI_Brain.AIState.Laser);
				}
			}
		}
		else
		{
			int i = Random.Range(0, 100);
			if (i < 30)
			{
				SetState(AI_Brain.AIState.Throw);
			}
			else if (i < 50)
			{
				SetState(AI_Brain.AIState.Laser);
			}
			else
			{
				SetState(AI_Brain.AIState.Chase);
			}
		}
	}

	public void EndPhase()
	{
		Debug.Log("NO HP LEFT");
		// Restores 25 health before moving on to the next phase.
		damageable.AddHealth(25f);
		advancePhase();
	}

	void advancePhase()
	{
		// The door is picked with the phase index before it is increased. Example: leaving phase 0
		// uses doorList[0].
		moveToDoor(doorList[currentPhase]);
		currentPhase++;
		Debug.Log("PHASE: " + currentPhase + " HP: " + damageable.GetCurrentHealth());
		pathfinder.StopMovement();
		body.velocity = Vector3.zero;
	}

	void moveToDoor(LordDoor d)
	{
		targetDoor = d;
		SetState(AI_Brain.AIState.TeleportOut);
	}

	void moveThroughDoor()
	{
		if (targetDoor)
		{
			if ((targetDoor.transform.position - transform.position).magnitude < 1)
			{
				startDoorTransition();
			}
			else
			{
				pathfinder.MoveToPoint(targetDoor.transform.position, 1);
			}
		}
	}

	void startDoorTransition() 
	{
		// currentPhase has already been raised, so subtracting one matches the door's index.
		// Example: door 0 leads to spawnPoints[0].
		transform.position = spawnPoints[currentPhase - 1].position;
		if (currentPhase == 2)
		{
			damageable.ForceHealth(1);
		}
		SetState(AI_Brain.AIState.Idle);
	}

	void rotateToPlayer(float multi = 1)
	{
		float from = transform.rotation.eulerAngles.y;
        // Atan2(x, z) gives the yaw at which +z faces the player. Each step moves fixedDeltaTime
        // times multi of the way there; with a 0.02 s step and multi 20, that is 40%.
        float to = Mathf.Atan2(pVector.x, pVector.z) * Mathf.Rad2Deg;
		transform.rotation = Quaternion.Euler(0, Mathf.LerpAngle(from, to, Time.fixedDeltaTime * multi), 0);
	}

	void openAttackDoor(Vector3 pos, float angle, bool arm = false)
	{
		GameObject doorObj;
		if (arm)
		{
			doorObj = Instantiate(attackArmDoorPrefab, pos, Quaternion.Euler(0, angle, 0));
		}
		else
		{
			doorObj = Instantiate(attackDoorPrefab, pos, Quaternion.Euler(0, angle, 0));
		}
		LordAttackDoor door = doorObj.GetComponent<LordAttackDoor>();
	}

	void startDoorPunch()
	{
		Vector3 diff = PlayerGlobal.instance.transform.position - transform.position;
		// Rotates +x by a random yaw from 180 to 360 degrees to place the door 4 units from the
		// player and 3 units up, facing that same yaw.
		float angle = Random.Range(180f, 360f);
		Vector3 v = Quaternion.Euler(0,angle,0) * Vector3.right * 4;
		openAttackDoor(PlayerGlobal.instance.transform.position + v + Vector3.up * 3, angle, true);
	}

	void spawnShootDoor()
	{
		float angle = Random.Range(0f, 360f);
		Vector3 v = Quaternion.Euler(0,angle,0) * Vector3.right * 2;
		Vector3 pos = GameNode.GrabPosition(PlayerGlobal.instance.transform.position, 20, false);
		GameObject doorObj = Instantiate(attackShootDoorPrefab, pos + Vector3.up * 3, Quaternion.Euler(0, angle, 0));
		LordAttackDoor door = doorObj.GetComponent<LordAttackDoor>();
		if (door)
		{
			// With a 3 s state, doors spawned with about 2.9, 2.75 and 2.6 s left get delays of
			// about 0.9, 0.75 and 0.6, so all three fire at close to the same moment.
			door.shootDelay = stateTimer - 2;
		}
		shootDoorDelay = 0.15f;
		shootDoorCount++;
	}

	void spawnLaserDoor()
	{
		float angle = Random.Range(0f, 360f);
		Vector3 v = Quaternion.Euler(0,angle,0) * Vector3.right * 2;
		Vector3 pos = GameNode.GrabPosition(PlayerGlobal.instance.transform.position, 20, false);
		GameObject doorObj = Instantiate(attackLaserDoorPrefab, pos + Vector3.up * 3, Quaternion.Euler(0, angle, 0));
	}

	void throwWeapon()
	{
		if (weaponThrowPrefab)
		{
			Vector3 diff = PlayerGlobal.instance.transform.position - transform.position;
			GameObject obj = Instantiate(weaponThrowPrefab, transform.position + diff.normalized * 4 + Vector3.up * 2, Quaternion.identity);
			// This reference is what the Throw state checks to end early.
			currentBoomerang = obj.GetComponent<Boomerang>();
		}
	}

	void chasePlayer() 
	{
		// Walks toward the player until within 5 units, then picks an attack. If the 4-second
		// chase timer runs out, the boss throws instead.
		if (pDist > 5)
		{
			pathfinder.MoveToPoint(PlayerGlobal.instance.transform.position, 2);
		}
		else
		{
			pathfinder.StopMovement();
			chooseAction();
		}
		if (stateTimer <= 0)
		{
			SetState(AI_Brain.AIState.Throw);
		}
	}

	void startBackStep()
	{
		stateTimer = 1;
		backStepStartPoint = transform.position;
		// Points from the player to the boss, so the step carries the boss away from the player.
		backStepVector = (transform.position - PlayerGlobal.instance.transform.position);
		backStepVector.Normalize();
		rotateToPlayer(20);
		SetState(AI_Brain.AIState.BackStep);
	}

	Vector3 backStepStartPoint;
	Vector3 backStepVector;

	int currentPhase3checkpointId = 0;

	public void HitCheckPoint(int id)
	{
		// Each new id moves the boss once to chaseTeleportPoints[id - 1], so ids start at 1. Any
		// id above zero also lets phase 3 choose actions.
		if (currentPhase3checkpointId != id)
		{
			Debug.Log("TELEPORT BOSS");
			currentPhase3checkpointId = id;
			transform.position = chaseTeleportPoints[id-1].position;
			pathfinder.StopMovement();
		}
	}

	void updateBackStep()
	{
		control.enabled = false;
		// Speed fades with the timer. With a 0.02 s step, it starts at 40 units per second and
		// reaches 20 at half time, while control stays off until FixedUpdate turns it back on.
		body.velocity = backStepVector * Time.fixedDeltaTime * stateTimer * backStepSpeed;
		Debug.Log("BackStepVel: " + body.velocity + " timer: " + stateTimer);
	}

	void updateIdle()
	{
		// The boss stays put until it can see the player.
		if (CanSeePlayer(false)) 
		{
			chooseAction();
		}
		else
		{
			pathfinder.StopMovement();
		}
	}
}
