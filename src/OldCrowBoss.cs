/*
 * Runs a boss as a state machine on top of AI_Brain. SetState runs each state's entry actions,
 * FixedUpdate runs timers, skids, line generation and the death fade, and Update moves the boss
 * along dash lines and jump arcs and tweens the camera focus. Animation event methods (the Anim_
 * calls) drive most transitions. The usual cycle is jump, slam, then either a run of dashes with
 * turns or a scream, then mega dashes or an egg, and back to a jump. Fields such as pDiff,
 * direction, oldPos and the jump positions carry data between the two update loops and the state
 * entries.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using InControl;

public class OldCrowBoss : AI_Brain
{
	public Transform particleTracker;
	public ParticleSystem turnParticles;
	public AnimationCurve rotationSpeedCurve;
	public float skidTime;
	public float skidSpeed;
	public float dashBuildTime = 1.0f;
	public float camStrength = 0.7f;
	/// <summary>
	/// Runs from 0 to 1 and scales camFocus.strength through camTweenCurve. It rises outside the
	/// mega-dash states and falls inside them.
	/// </summary>
	private float camTween = 1;
	public GameObject eggPrefab;
	public Transform eggSpawnBone;
	public TemporaryParticles screamParticles;
	OldCrowEgg egg;
	Damageable bossDamage;

	private float dashTimer;
	/// <summary>
	/// Lines of the current mega dash, walked in order by currentMegaDashLineIndex and generated in
	/// order by genLine.
	/// </summary>
	List<CrowDashLine> dashLineData = new List<CrowDashLine>();

	private Vector3 pDiff;
	private Vector3 pDiffNormalized;
	private Vector3 direction;
	private Vector3 oldPos;
	/// <summary>
	/// Skid progress in Turn and Land, reset to 0 on entry and raised by 1/skidTime per second. It
	/// drives the skid curve and the 0.7 end-of-dash check.
	/// </summary>
	private float slowDown;

	/// <summary>
	/// Counts Dash entries since beginDash reset it; reaching 3 ends the dash run.
	/// </summary>
	private int dashCount = 0;

	private AILookAtIK lookIk;

	private bool playerInFront;

	public GameObject spermAddPrefab;

	private float deathTimer = 0;

	public CameraFocusObject camFocus;
	public AnimationCurve camTweenCurve;

	private bool longRange;

	private bool spawnCrows;
	private float crowTimer;

	private bool cancelStartScream;

	public BaseKey skipScreamKey;
	private bool doScreamMusic;

	BaseKey killKey;
	float ikWeight;

	bool singleDash;
	bool justDidMegaDash;

	bool miniScream;
	int screamCount;

	public GameObject[] megaDashData;
	public CrowDashLine dashAtPlayerLine;
	private int currentMegaDashLineIndex;
	private float megaDashTimer;
	public float maxMegaDashTime;
	/// <summary>
	/// Extra at-player dashes still to do. Starting at 2, the boss makes three at-player dashes in
	/// a row.
	/// </summary>
	private int fashDashChain = 0;
	int genLine;

	public GameObject tinyCrowPrefab;
	public float timeBetweenCrows;

	/// <summary>
	/// Crows spawned minus crows killed; KillTinyCrow plays cues as this falls.
	/// </summary>
	private int tinyCrowCounter;

	public float maxJumpHeight = 24.0f;
	public AnimationCurve jumpHeightCurve;
	public AnimationCurve jumpHomingCurve;
	public AnimationCurve jumpHomingCurveLong;
	public float maxJumpTime;
	public AnimationCurve fallHeightCurve;
	public AnimationCurve fallHomingCurve;
	public float maxFallTime;
	/// <summary>
	/// Shared by the jump and the fall. The fall starts from the spot where the jump ended and
	/// keeps the jump's end target.
	/// </summary>
	Vector3 jumpStartPos;
	Vector3 jumpEndPos;
	float jumpTween;
	bool doneSlamAnim;
	bool jumpSlam;

	public Color flashColor;
	public float flashFadeTime = 0.1f;

	protected override void Start()
	{
		base.Start();
		bossDamage = GetComponent<Damageable>();
		lookIk = GetComponent<AILookAtIK>();

		// A locked key opens the fight with the intro scream and music; otherwise the boss starts
		// straight into a jump.
		if(skipScreamKey != null && skipScreamKey.IsLocked())
		{
			Debug.Log("CROW BEGIN");
			doScreamMusic = true;
			SetState(AIState.Scream);
		}
		else
		{
			SetState(AIState.PrepJump);
		}
	}

	public void CancelStartScream()
	{
		Debug.Log("Cancel scream");
		cancelStartScream = true;
	}

	void FixedUpdate()
	{
		if(PlayerGlobal.instance == null)
		{
			return;
		}
		// Whatever time a state set on entry counts down in fixed steps.
		stateTimer -= Time.fixedDeltaTime;

		// pDiff is refreshed before checkPlayerSide and the state logic, because both read it.
		pDiff = PlayerGlobal.instance.transform.position - transform.position;
		pDiffNormalized = pDiff.normalized;

		checkPlayerSide();

		switch(GetState())
		{
		case AIState.Dash:
		{
			if(dashTimer > 0)
			{
				dashTimer -= Time.fixedDeltaTime;
			}

			// The value ramps from 0 to 1 over dashBuildTime. With dashBuildTime 1 and 0.25 left,
			// it is 0.75.
			anim.SetFloat("dash_speed", 1.0f - dashTimer / dashBuildTime);

			// A dash lasts 2 seconds, the time set on entry, unless the player falls behind the
			// boss's facing first. The rest of this case still runs in the same step.
			if(stateTimer <= 0 || forceTurn())
			{
				SetState(AIState.Turn);
			}

			if(playerInFront)
			{
				control.UpdateRotation(0.04f, -pDiffNormalized, 180.0f);
			}
			control.AbsorbCurrentAngle();

			// oldPos moves halfway to the current position each step, so direction is a smoothed
			// horizontal velocity. Skids and playerInFront use it.
			direction = transform.position - oldPos;
			direction.y = 0;
			oldPos = Vector3.Lerp(oldPos, transform.position, 0.5f);

		} break;
		case AIState.Stunned:
		case AIState.Scream:
		{
			updateSpawnCrows();

			if(screaming)
			{
				ScreenShake.Shake(5.0f, 25, 0);
				FovZoom.instance.Shake(0.5f, 25);
			}
			
		}break;
		case AIState.Land:
		case AIState.Turn:
		{
			if(turningEmit)
			{
				turnParticles.Emit(1);
			}

			if(slowDown < 1.0f)
			{
				slowDown += Time.fixedDeltaTime / skidTime;
			}

			// At 70% of the skid, a pending mini scream takes priority over ending a three-dash
			// run. Otherwise the state does not change here.
			if(slowDown >= 0.7f)
			{
				if(miniScream)
				{
					SetState(AIState.Stunned);
				}
				else if(dashCount >= 3)
				{
					endDashes();
				}
			}

			// The skid pushes along the last travel direction by a fixed amount per physics step,
			// shaped by rotationSpeedCurve.
			transform.position += direction.normalized * skidSpeed * rotationSpeedCurve.Evaluate(slowDown);

		} break;
		case AIState.MegaDash:
		{
			checkMegaDashCollision();
		} break;
		case AIState.MegaDashPrep:
		case AIState.MegaDashAtPlayer:
		{
			generateLines();

			// The boss leaves only when no line is still generating and the entry timer has run
			// out: 2 seconds for a pattern, 1 second at the player.
			if(!isGeneratingLines() && stateTimer <= 0)
			{
				SetState(AIState.MegaDash);
			}
		} break;
		case AIState.PrepBirthChild:
		{
			// This times out after 10 seconds unless Anim_LaunchEgg shortens the timer to 1
			// second.
			if(stateTimer <= 0)
			{
				endEgg();
			}
		} break;
		case AIState.Jump:
		{
			control.AbsorbCurrentAngle();

			direction = transform.position - oldPos;
			direction.y = 0;
			oldPos = Vector3.Lerp(oldPos, transform.position, 0.5f);

		} break;
		case AIState.SpawnMinion:
		{
			updateSpawnCrows();
		} break;
		case AIState.Dead:
		{
			if(deathTimer < 1)
			{
				// deathTimer stays at 1 or above after the check passes, so the fade and scene
				// load start once.
				deathTimer += Time.fixedDeltaTime * 0.25f; //4 seconds
				if(deathTimer >= 1)
				{
					ScreenFade.instance.SetColor(Color.white, false);
					ScreenFade.instance.FadeOut(4, true);
					GameSceneManager.LoadSceneFadeOut("lvl_Graveyard", 2);
				}
			}
		} break;
		}
	}

	void Update()
	{
		if(turning)
		{
			rotateToFacePlayer();
		}

		updateIK();

		// Camera focus changes at 0.5 per second, so a full swing takes 2 seconds.
		if(GetState() != AIState.MegaDashAtPlayer && GetState() != AIState.MegaDashPrep && GetState() != AIState.MegaDash)
		{
			if(camTween < 1)
			{
				camTween += Time.deltaTime * 0.5f;
			}

			camFocus.strength = camTweenCurve.Evaluate(camTween) * camStrength;
		}
		else
		{
			if(camTween > 0)
			{
				camTween -= Time.deltaTime * 0.5f;
			}
		    camFocus.strength = camTweenCurve.Evaluate(camTween) * camStrength;
		}

		switch(GetState())
		{
		case AIState.MegaDash:
		{
			updateMegaDash();
		} break;
		case AIState.MegaDashPrep:
		case AIState.MegaDashAtPlayer:
		{
			control.AbsorbCurrentAngle();
			// While lines are being built, the boss turns toward the first line's reversed
			// direction, because the index is still 0.
			control.UpdateRotation(0.05f, -dashLineData[currentMegaDashLineIndex].GetDirection(), 180.0f);
		} break;
		case AIState.Jump:
		{
			updateJump();
		}break;
		case AIState.JumpSlam:
		{
			updateFall();
		} break;
		default:
			break;
		}	
	}

	//Gets called when actions like dashing etc happen
	public override bool SetState( AIState newState )
	{
		// Dead is final and no later state change is accepted.
		if(GetState() == AIState.Dead)
		{
			return false;
		}

		Debug.Log("Setstate: " + newState);
		// Entry actions run only when the base brain accepted the change.
		bool result = base.SetState(newState);
		if(result)
		{
			Debug.Log("SET STATE: " + newState);

			switch(newState)
			{
			case AIState.Idle:
			{

			} break;
			case AIState.Dash:
			{
				// oldPos is put one unit behind, so the first computed direction is the boss's
				// forward.
				oldPos = transform.position - transform.forward;
				stateTimer = 2.0f;
				dashTimer = dashBuildTime;
				control.AbsorbCurrentAngle();
				dashCount += 1;
			} break;
			case AIState.Scream:
			{
				anim.SetTrigger("scream");
			} break;
			case AIState.Stunned:
			{
				Debug.Log("MINI SCREAM STUNNED STATE");
				anim.SetBool("dash", false);
				miniScream = false;
				
			} break;
			case AIState.Turn:
			{
				slowDown = 0;
				turning = false;
				anim.SetTrigger("turn");
				// The turn after the third dash clears the dash bool and stops the run animation.
				if(dashCount >= 3)
				{
					anim.SetBool("dash", false);
				}
				else
				{
					anim.SetBool("dash", true);
				}
				
			} break;
			case AIState.Throw:
			{
				
			} break;
			case AIState.Land:
			{
				slowDown = 0;
				turning = false;
			} break;
			case AIState.PrepDash:
			{
				
			} break;
			case AIState.PrepBirthChild:
			{
				anim.SetTrigger("egg");
				// The egg is parented to the bone so it rides along until it is thrown.
				GameObject obj = GameObject.Instantiate(eggPrefab, eggSpawnBone.transform.position, Quaternion.identity);
				obj.transform.SetParent(eggSpawnBone.transform);
				egg = obj.GetComponent<OldCrowEgg>();
				if(egg)
				{
					egg.SetMaster(this);
				}
				stateTimer = 10;
			} break;
			case AIState.PrepDefend:
			{
				
			} break;
			case AIState.Defend:
			{
				
			} break;
			case AIState.PrepShoot:
			{
				
			} break;
			case AIState.Shoot:
			{
				
			} break;
			case AIState.MegaDashPrep:
			{
				stateTimer = 2;
				getDashData();
				anim.SetTrigger("prep_mega_dash");
			} break;
			case AIState.MegaDashAtPlayer:
			{
				stateTimer = 1;
				getAtPlayerDashData();
				anim.SetTrigger("prep_mega_dash");
			} break;
			case AIState.MegaDash:
			{
				anim.SetBool("mega_dash", true);
				Anim_PlaySound("OldCrow_ChainDash");
			} break;
			case AIState.BirthChild:
			{
				
			} break;
			case AIState.BeingBorn:
			{
				
			} break;
			case AIState.PrepJump:
			{
				startJump();
			} break;
			case AIState.Jump:
			{
				// Range is fixed at takeoff from the last fixed-step pDiff. Beyond 40 units the
				// long homing curve is used.
				jumpTween = 0;

				if(pDiff.magnitude > 40)
				{
					longRange = true;
				}
				else
				{
					longRange = false;
				}

				Debug.Log("JUMP: range check " + pDiff.magnitude + " longRange jump? " + longRange);

			} break;
			case AIState.JumpSlam:
			{
				startFall();
			}break;
			case AIState.SpawnMinion:
			{
				anim.SetTrigger("spawn_crows");
			} break;

			default:
				break;
			}
		}
		
		return result;
	}

	void updateIK()
	{
		// The look-at weight rises over about one second while dashing, turning or landing, and
		// falls the same way otherwise.
		switch(GetState())
		{
		case AIState.Dash:
		case AIState.Land:
		case AIState.Turn:
			lookIk.LookAt(PlayerGlobal.instance.transform.position);

			if(ikWeight < 1)
			{
				ikWeight += Time.deltaTime;
			}
			break;
		default:
			if(ikWeight > 0)
			{
				ikWeight -= Time.deltaTime;
			}
			break;
		}

		lookIk.SetWeight(ikWeight);
	}

	void endDashes()
	{
		// An egg needs no live egg, health under 60%, and a roll of 81 to 99 out of 0 to 99, which
		// is a 19% chance.
		if(egg == null && bossDamage.GetCurrentHealthPercent() < 0.6f && Random.Range(0, 100) > 80)
		{
			SetState(AIState.PrepBirthChild);
			return;
		}
		doMegaDash();

	}

	void endLand()
	{
		
	}

	void endEgg()
	{
		SetState(AIState.PrepJump);
	}

	void endPlayerDash1()
	{
		// After one at-player dash comes a pattern dash. Clearing singleDash makes that pattern
		// finish through endPlayerDashMulti.
		singleDash = false;
		SetState(AIState.MegaDashPrep);
	}

	void endPlayerDashMulti()
	{
		SetState(AIState.PrepJump);
	}

	void endJumpSlam()
	{
		// With the player ahead of the boss's travel, a new dash run starts. Otherwise every third
		// such landing sets up a scream, which spawns crows below 40% health, and the other two
		// landings only count down. In every case the boss turns.
		if(playerInFront)
		{
			beginDash();
		}
		else
		{
			if(screamCount <= 0)
			{
				if(bossDamage.GetCurrentHealthPercent() < 0.4f)
				{
					anim.SetTrigger("spawn_crows");
				}
				else
				{
					anim.SetTrigger("scream_mini");
				}
				miniScream = true;
				Debug.Log("mini scream");
				screamCount = 2;
			}
			else
			{
				screamCount--;
			}
			SetState(AIState.Turn);
		}
	}

	void doMegaDash()
	{
		// justDidMegaDash alternates between mega dashes and a plain jump. On a mega turn, a roll
		// of 51 to 99 (49%) chains three at-player dashes and then jumps. Otherwise one at-player
		// dash is followed by a pattern dash.
		if(justDidMegaDash == false)
		{
			justDidMegaDash = true;
			if(Random.Range(0,100) > 50)
			{
				fashDashChain = 2;
			    singleDash = false;
			    SetState(AIState.MegaDashAtPlayer);
			}
			else
			{
				fashDashChain = 0;
				singleDash = true;
    			SetState(AIState.MegaDashAtPlayer);
			}
		}
		else
		{
			justDidMegaDash = false;
			SetState(AIState.PrepJump);
		}
	}

	void getDashData()
	{
		dashLineData.Clear();
		currentMegaDashLineIndex = 0;

		// The chosen pattern is moved onto the player, and its lines are taken in hierarchy order.
		// It needs at least one line, because index 0 is started right away.
		int randomIndex = UnityEngine.Random.Range(0, megaDashData.Length);
		megaDashData[randomIndex].transform.position = PlayerGlobal.instance.transform.position;
		CrowDashLine[] lineData = megaDashData[randomIndex].GetComponentsInChildren<CrowDashLine>();
		for(int i = 0; i < lineData.Length; i++)
		{
			dashLineData.Add(lineData[i]);
		}

		genLine = 0;
		dashLineData[genLine].StartGeneration();
	}

	void getAtPlayerDashData()
	{
		dashLineData.Clear();
		currentMegaDashLineIndex = 0;

		dashAtPlayerLine.transform.position = PlayerGlobal.instance.transform.position;
		dashLineData.Add(dashAtPlayerLine);

		// The single line runs from the boss toward the player's current position.
		dashAtPlayerLine.AimAtPlayer(transform.position, (PlayerGlobal.instance.transform.position - transform.position).normalized);

		genLine = 0;
		dashLineData[genLine].StartGeneration();


	}

	void generateLines()
	{
		// Lines generate one at a time. The next one starts only once the current one reports it
		// has stopped generating.
		if(genLine < dashLineData.Count)
		{
			if(dashLineData[genLine].IsGenerating() == false)
			{
				genLine += 1;
				if(genLine < dashLineData.Count)
				{
					dashLineData[genLine].StartGeneration();
				}
			}
		}
	}

	void destroyLines()
	{
		for(int i = 0; i < dashLineData.Count; i++)
		{
			Destroy(dashLineData[i].gameObject);
		}
		dashLineData.Clear();
	}

	bool isGeneratingLines()
	{
		for(int i = 0; i < dashLineData.Count; i++)
		{
			if(dashLineData[i].IsGenerating())
			{
				return true;
			}
		}
		return false;
	}

	void updateMegaDash()
	{
		// Each line takes maxMegaDashTime to cross, with t clamped at 1.
		megaDashTimer += Time.deltaTime;
		float t = megaDashTimer / maxMegaDashTime;
		if(t > 1.0f)
		{
			t = 1.0f;
		}

		transform.position = dashLineData[currentMegaDashLineIndex].GetPosition(t);
		transform.forward = dashLineData[currentMegaDashLineIndex].GetDirection();
		dashLineData[currentMegaDashLineIndex].UpdateParticles(t);
		dashLineData[currentMegaDashLineIndex].EnableCollision();

		// At the end of a line the timer resets and the next line starts. After the last line, a
		// chained dash, the pattern, or a jump follows.
		if(megaDashTimer >= maxMegaDashTime)
		{
			Anim_PlaySound("OldCrow_ChainDash");
			ScreenShake.ShakeVector(transform.forward, 10.0f, 8);
			megaDashTimer = 0;
			currentMegaDashLineIndex++;
			if(currentMegaDashLineIndex >= dashLineData.Count)
			{
				currentMegaDashLineIndex = 0;
				anim.SetBool("mega_dash", false);
				if(fashDashChain > 0)
				{
					fashDashChain--;
					float angle = Random.Range(0.0f, 360.0f);
					// For a chained dash the boss teleports 50 units from the player at a random
					// heading, and the particle tracker moves with it.
					transform.position = PlayerGlobal.instance.transform.position + Quaternion.Euler(0, angle, 0) * Vector3.right * 50;
					particleTracker.position = transform.position;
					SetState(AIState.MegaDashAtPlayer);
				}
				else if(singleDash)
				{
					endPlayerDash1();
				}
				else
				{
					endPlayerDashMulti();
				}
			}
		}

		// This keeps the position after this frame's move for the sweep in checkMegaDashCollision.
		oldPos = transform.position;
	}

	void updateSpawnCrows()
	{
		if(spawnCrows)
		{
			// Adding timeBetweenCrows, rather than setting it, keeps the spacing even. At most one
			// crow spawns per step.
			crowTimer -= Time.fixedDeltaTime;
			if(crowTimer <= 0)
			{
				GameObject obj = GameObject.Instantiate(tinyCrowPrefab, eggSpawnBone.position, Quaternion.identity);
				TinyCrow spawnTiny = obj.GetComponent<TinyCrow>();
				if(spawnTiny)
				{
					spawnTiny.Spawn(eggSpawnBone.forward, this);
					tinyCrowCounter++;
				}

				crowTimer += timeBetweenCrows;
			}
		}
	}

	public void KillTinyCrow()
	{
		SoundEngine.Event("OldCrow_PaperHit", gameObject);
		tinyCrowCounter--;
		// Sound cues fire as the live count drops to 33, then 17, then to zero or below.
		if(tinyCrowCounter == 33)
		{
			SoundEngine.Event("OldCrow_PaperSomeHit", gameObject);
		}
		else if(tinyCrowCounter == 17)
		{
			SoundEngine.Event("OldCrow_PaperMostHit", gameObject);
		}
		else if(tinyCrowCounter <= 0)
		{
			SoundEngine.Event("OldCrow_PaperEnd", gameObject);
		}
	}

	void beginDash()
	{
		dashCount = 0;
		anim.SetBool("dash", true);
		SetState(AIState.Dash);
	}

	bool turning;
	float startAngle;
	float endAngle;
	float turnTimer;

	void rotateToFacePlayer()
	{
		// The turn finishes in 0.5 seconds; LerpAngle takes the shorter way round.
		turnTimer += Time.deltaTime / 0.5f;
		if(turnTimer >= 1)
		{
			turnTimer = 1;
			turning = false;
		}

		float angle = Mathf.LerpAngle(startAngle, endAngle, turnTimer);
		transform.rotation = Quaternion.Euler(0, angle, 0);

		control.AbsorbCurrentAngle();

	}

	void checkPlayerSide()
	{
		// playerInFront compares against the travel direction, not the facing, and needs a dot
		// above 0.2. side uses the facing's right vector.
		float side = Vector3.Dot(pDiffNormalized, transform.right);
		playerInFront = Vector3.Dot(direction, pDiffNormalized) > 0.2f;
		Debug.Log("!!!!!!! playerInFront: " + playerInFront);
		anim.SetBool("side", side > 0);
	}

	bool forceTurn()
	{
		// The check is true once the player is more than about 96 degrees from the facing, which
		// is a dot below -0.1.
		if(Vector3.Dot(pDiffNormalized, transform.forward) < -0.1f)
		{
			return true;
		}
		return false;
	}

	void startJump()
	{
		anim.SetTrigger("jump");
		jumpStartPos = transform.position;
	}

	void updateJump()
	{
		if(jumpTween < 1)
		{
			// Progress runs over maxJumpTime. The target follows the player until 70%, then locks
			// in place.
			jumpTween += Time.deltaTime / maxJumpTime;
		}
		// The height is an absolute y from the curve, not an offset from the start height.
		float newHeight = jumpHeightCurve.Evaluate(jumpTween) * maxJumpHeight;

		if(jumpTween < 0.7f)
		{
			jumpEndPos = PlayerGlobal.instance.transform.position;
		}

		Vector3 totalMove = jumpEndPos - jumpStartPos;

		float xzAmt = 0;
		if(longRange)
		{
			xzAmt = jumpHomingCurveLong.Evaluate(jumpTween);
		}
		else
		{
			xzAmt = jumpHomingCurve.Evaluate(jumpTween);
		}
		transform.position = new Vector3(jumpStartPos.x + totalMove.x * xzAmt, newHeight, jumpStartPos.z + totalMove.z * xzAmt);

		control.AbsorbCurrentAngle();
		// The boss turns faster as the jump goes on, from 0 up to a rate of 0.25.
		control.UpdateRotation(0.25f * jumpTween, -totalMove.normalized, 180.0f);

		// The slam animation starts at 80%. JumpSlam follows at 100%, and the flag is reset for
		// the next jump.
		if(!doneSlamAnim && jumpTween >= 0.8f)
		{
			doneSlamAnim = true;
			anim.SetTrigger("slam");
		}

		if(jumpTween >= 1)
		{
			doneSlamAnim = false;
			jumpTween = 1;
			SetState(AIState.JumpSlam);
		}
	}

	void startFall()
	{
		// No new target is taken, so the fall homes on the jump's locked end point.
		jumpStartPos = transform.position;
		jumpTween = 0;
		jumpSlam = false;
	}

	void updateFall()
	{
		if(jumpTween < 1)
		{
			jumpTween += Time.deltaTime / maxFallTime;
		}

		if(jumpTween >= 1)
		{
			jumpTween = 1;
		}

		// full_slam fires once at 85% of the fall. The landing itself comes from Anim_LandSlam.
		if(jumpTween >= 0.85f && !jumpSlam)
		{
			jumpSlam = true;
			anim.SetTrigger("full_slam");
		}

		float newHeight = fallHeightCurve.Evaluate(jumpTween) * maxJumpHeight;

		Vector3 totalMove = jumpEndPos - jumpStartPos;
		float xzAmt = fallHomingCurve.Evaluate(jumpTween);
		transform.position = new Vector3(jumpStartPos.x + totalMove.x * xzAmt, newHeight, jumpStartPos.z + totalMove.z * xzAmt);
	}

	void spawnSperm()
	{
		// The direction is random but always tilts upward. The object spawns 5 units out and is
		// shot outward at 2.
		Vector3 dir = new Vector3(Random.Range(-1.0f, 1.0f), 1, Random.Range(-1.0f, 1.0f));
		dir.Normalize();
		dir *= 5.0f;

		GameObject obj = GameObject.Instantiate(spermAddPrefab, transform.position + dir, Quaternion.identity);
		SpermBullet sb = obj.GetComponent<SpermBullet>();
		if(sb)
		{
			sb.Shoot(dir.normalized, 2.0f);
			sb.SetMaster(this);
		}
	}

	public void GetHit()
	{
		spawnSperm();
	}

	void OnCollisionEnter( Collision collision )
	{
		if(collision.collider.CompareTag("Player"))
		{
			Damageable d = collision.collider.gameObject.GetComponent<Damageable>();
			// Contact hurts the player only in Dash, JumpSlam or MegaDash.
			switch(GetState())
			{
				case AIState.Dash:
				case AIState.JumpSlam:
				case AIState.MegaDash:
				{
					d.ReceiveDamage(1, 1, this.transform.position, d.transform.position, Damageable.DamageType.Standard, 1.0f);
				}break;
			}
		}
	}

	void checkMegaDashCollision()
	{
		float checkRadius = 3;

		RaycastHit hit;

		float dist = Vector3.Distance(oldPos, transform.position);

		// The sphere is raised by its radius so its bottom sits at the start height. It sweeps
		// forward by the distance moved since oldPos.
		if(Physics.SphereCast(oldPos + Vector3.up * checkRadius, checkRadius, transform.forward, out hit, dist))
		{
			if(hit.collider.GetComponent<PlayerGlobal>())
			{
				Damageable d = hit.collider.GetComponent<Damageable>();
				if(d)
				{
					d.ReceiveDamage(1, 1, this.transform.position, d.transform.position, Damageable.DamageType.Standard, 1.0f);
				}
			}
		}
	}

	public void OnDeath()
	{
		ScreenFade.instance.SetColor(flashColor, false);
		ScreenFade.instance.FadeIn(flashFadeTime, true);
		Debug.Log("DIE");
		destroyLines();

		// A standing death plays for still states, and death_run plays for moving ones.
		switch(GetState())
		{
		case AIState.Idle:
		case AIState.Stunned:
		case AIState.PrepJump:
		case AIState.PrepBirthChild:
		case AIState.Scream:
		case AIState.Turn:
		case AIState.MegaDashPrep:
		case AIState.SpawnMinion:
			anim.SetTrigger("death");
			break;
		case AIState.Dash:
		case AIState.JumpSlam:
		case AIState.Land:
		case AIState.MegaDashAtPlayer:
		case AIState.MegaDash:
		case AIState.Jump:
			anim.SetTrigger("death_run");
			break;
		default:
			anim.SetTrigger("death");
			break;
		}

		// The state is set to Dead before the bools are cleared. After this, SetState refuses
		// every change.
		SetState(AIState.Dead);
		anim.SetBool("dash", false);
		anim.SetBool("scream", false);
		anim.SetBool("run", false);
		anim.SetBool("egg", false);
		anim.SetBool("turn", false);
		anim.SetBool("mega_dash", false);
		anim.SetBool("prep_mega_dash", false);
		anim.SetBool("jump", false);
		anim.SetBool("slam", false);
		anim.SetBool("full_slam", false);
		anim.SetBool("scream_mini", false);
		anim.SetBool("spawn_crows", false);

		// Only a living player is made invulnerable and gets the kill key unlocked. The soul
		// reward depends only on the inventory existing.
		if(PlayerGlobal.instance.IsAlive())
		{
			PlayerGlobal.instance.SetGodMode(true);

			killKey = GetComponent<BaseKey>();
			if(killKey)
			{
				killKey.Unlock();
			}
		}
		
		if(Inventory.instance)
		{
			Inventory.GainSoul(500);
		}

	}

	public void Anim_Dashing(int value)
	{
		SetState(AIState.Dash);
	}

	public void Anim_StartScream()
	{
		// The intro music plays on the first scream only; every later scream plays the plain cry.
		if(doScreamMusic)
		{
			doScreamMusic = false;
			SoundEngine.Event("OldCrow_MusicStartNoText", gameObject);
		}
		else
		{
			SoundEngine.Event("OldCrow_Scream", gameObject);
		}

		if(screamParticles)
		{
			screamParticles.Emit(1.5f);
		}
		screaming = true;
	}

	public void Anim_EndScream()
	{
		screaming = false;
	}

	bool screaming;

	public void Anim_Turning()
	{
		turning = true;
		// The turn goes from the current yaw to the player's yaw, where Atan2(x, z) measures from
		// +z. Update then runs rotateToFacePlayer until turnTimer reaches 1.
		startAngle = transform.eulerAngles.y;
		Vector3 diff = PlayerGlobal.instance.transform.position - (transform.position + transform.forward * 10);
		endAngle = Mathf.Atan2(pDiffNormalized.x, pDiffNormalized.z) * Mathf.Rad2Deg;
		turnTimer = 0;
	}

	public void Anim_EndTurn()
	{
		turningEmit = false;
	}

	public void Anim_TurnParticles()
	{
		turningEmit = true;
	}

	bool turningEmit;

	public void Anim_Bound()
	{
		turnParticles.Emit(1);
	}

	public void Anim_LaunchEgg()
	{
		SoundEngine.Event("OldCrow_EggFire", gameObject);
		egg.ThrowAt(transform.position + transform.forward * 20);
		// The egg state ends one second after the throw.
		stateTimer = 1;
	}

	public void Anim_StartJump()
	{
		SetState(AIState.Jump);
	}

	public void Anim_LandSlam()
	{
		ScreenShake.ShakeXY(4, 20, 8);
		// Landing shakes the screen, picks the next state through endJumpSlam, and throws dust.
		endJumpSlam();
		turnParticles.Emit(30);
	}

	public void Anim_StartScreamCrow()
	{
		// Crows spawn on each fixed step of Scream, Stunned or SpawnMinion while this flag is set.
		spawnCrows = true;
		Anim_StartScream();
	}

	public void Anim_EndScreamCrow()
	{
		spawnCrows = false;
		Anim_EndScream();
	}


}
