/*
 * Drives a three-phase boss as a state machine built on AI_Brain. Update handles per-frame facing
 * plus the dash and death visuals. FixedUpdate counts down stateTimer and runs physics movement,
 * and SetState applies each state's entry actions. Most transitions pass back and forth with the
 * Animator: SetState sets animator bools and triggers, and the clips call the Anim_ methods to
 * spawn pots, throw, teleport or change state. Health percentage picks the phase, which decides
 * whether teleports lead to shooting and whether dashes and pot landings add bullet rings, while
 * held pots are pinned to hand bones each LateUpdate until thrown.
 */
using System.Collections.Generic;
using UnityEngine;
using RootMotion.FinalIK;

public class GrandmaBoss : AI_Brain 
{
	/// <summary>
	/// Points at the live boss from Awake until that same object's OnDestroy clears it.
	/// </summary>
	public static GrandmaBoss instance;

	public Transform roomCentre;
	public float roomRadius;
	public float orbitSpeed;
	public float accel;

	/// <summary>
	/// Orbit angle in degrees around roomCentre; orbitRoom advances it smoothly and
	/// pickRandomTeleportPoint jumps it.
	/// </summary>
	float radiusPosition;

	Vector3 centralVector;
	Vector3 targetPosition;

	/// <summary>
	/// Time accumulator whose sine widens or narrows the orbit radius by up to 3 units either way.
	/// </summary>
	float radiusSine;

	/// <summary>
	/// Offset to the player, recomputed at the start of every FixedUpdate.
	/// </summary>
	Vector3 pDist;
	Vector3 pDistN;

	public float maxSpeed = 10f;

	AILookAtIK ikControl;
	DynamicBone skirt;
	BipedIK biped;

	public Transform potHand;
	public Transform potHandLeft;

	public GameObject pot_explodePrefab;
	public GameObject pot_MagicPrefab;
	public GameObject poofPrefab;
	public GameObject poofPrefabGreen;
	public GameObject poofPrefabTeleport;
	public GameObject poofLargePrefab;

	public GrandmaCamera grannyCam;
	public GameObject potSlamImpactPrefab;

	public GrandmaFireDetector detector;
	public ParticleSystem hairFire;

	public Transform potBone;
	public Transform potExternalBone;
	public Vector3 potBoneoffset;

	HurlPot currentPotRight;
	HurlPot currentPotLeft;
	/// <summary>
	/// Toggled by each single pot spawn; true means the right hand holds an explode pot, false a
	/// magic pot.
	/// </summary>
	bool lastThrown;

	List<GameObject> potList = new List<GameObject>();

	List<ChaserBullet>chaserList = new List<ChaserBullet>();
	/// <summary>
	/// Seconds the death dissolve takes to run decay from 0 to 1.
	/// </summary>
	float decayTime = 3f;
	float decay;

	/// <summary>
	/// Base yaw in degrees; rotateTowards, Interrupt and bulletPhase build the rotation from it,
	/// and absorbAngle resyncs it from the transform.
	/// </summary>
	float angle = 180f;

	/// <summary>
	/// lookIkWeight eases toward targetLookIkWeight, so animation events and Shoot entry change the
	/// look strength gradually rather than snapping.
	/// </summary>
	float lookIkWeight = 1f;
	float targetLookIkWeight = 1f;

	float throwTimer = 2f;

	Renderer [] meshList;
	Collider [] colliderList;

	Phase currentPhase;

	Vector3 dashPoint;

	public AnimationCurve dashOffsetCurve;
	public AnimationCurve dashCurve;

	float dashTween;
	Vector3 dashStart;
	Vector3 dashVector;

	float dashPushPower;

	DamageableCharacter dmgChar;

	MaterialPropertyBlock _propBlock;

	public BaseKey enterTrigger;
	public BaseKey dropBridgeTrigger;
	public BaseKey lockMusic;

	bool playedMusic;

	bool isOnFire;

	Vector3 deadCheck;

	bool chasing;

    public Renderer[] disableOnDead;

	private void Awake()
	{
		instance = this;
		Debug.Log("CREATE GRANDMA INSTANCE");
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			Debug.Log("DELETE GRANDMA INSTANCE");
			instance = null;
		}
	}

	/// <summary>
	/// Caches components and renderer and collider lists, pre-builds the cannon bullet pool, then
	/// starts the fight at once if no enter trigger is set or it is already unlocked; otherwise
	/// Idle keeps polling the same check in Update.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		ikControl = GetComponent<AILookAtIK>();
		skirt = GetComponent<DynamicBone>();
		centralVector = Vector3.right;
		meshList = GetComponentsInChildren<Renderer>();
		colliderList = GetComponentsInChildren<Collider>();

		dmgChar = GetComponent<DamageableCharacter>();

		_propBlock = new MaterialPropertyBlock();
		biped = GetComponent<BipedIK>();
		setupBullets();

		EngageCombat();

        if ((enterTrigger==null)||enterTrigger.IsUnlocked())
        {
			startMusic();
			SetState(AIState.Teleport);
		}
	}

	/// <summary>
	/// Unlocks the bridge trigger, then plays the start music only when lockMusic is absent or
	/// locked; playedMusic is set only in that case, so the unlock can repeat on later calls while
	/// music is held back.
	/// </summary>
	void startMusic()
	{
		if (!playedMusic)
		{
			if (dropBridgeTrigger)
			{
				dropBridgeTrigger.Unlock();
			}

			if ((lockMusic == null)||lockMusic.IsLocked())
			{
				playedMusic = true;
				SoundEngine.Event("GrandmaBossStart_NoIntro", gameObject);
			}
		}
	}

	public void AddChaser(ChaserBullet cb)
	{
		chaserList.Add(cb);
	}

	/// <summary>
	/// Clears stateTimer and cannon mode so the fire animation can take over from any attack, then
	/// moves to Interrupt.
	/// </summary>
	public void SetOnFire()
	{
		isOnFire = true;
		stateTimer = 0f;
		cannonMode = false;
		anim.SetTrigger("setonfire");
		SoundEngine.Event("GrandmaBoss_FireWeakness", gameObject);
		AchievementControl.UnlockAchievement("ach_hotpot");
		SetState(AIState.Interrupt);
	}

	public float timeBetweenThrows;


	/// <summary>
	/// Frame-rate work only: head look, yaw control per state and easing of the look weight.
	/// Physics movement lives in FixedUpdate.
	/// </summary>
	void Update()
	{
		if (!PlayerGlobal.instance)
		{
			return;
		}

		lookTowards(PlayerGlobal.instance.transform.position);



		switch (GetState())
		{
			case AIState.Idle:
				if ((enterTrigger == null)||enterTrigger.IsUnlocked())
				{
					startMusic();
					SetState(AIState.Teleport);
				}
			rotateTowards(PlayerGlobal.instance.transform.position);
			break;
		case AIState.Patrol:
			rotateTowards(PlayerGlobal.instance.transform.position);
			break;
		case AIState.PrepTransform:
			rotateTowards(roomCentre.position);
			break;
		case AIState.Interrupt:
				// Eases yaw toward 135 degrees at 5 per second while the fire interrupt plays.
				angle = Mathf.LerpAngle(angle, 135f, Time.deltaTime * 5);
				transform.rotation = Quaternion.Euler(0f, angle, 0f);
		break;
		case AIState.Dash:
				updateDash();
		break;

		case AIState.Dead:
				updateDead();
		break;
		}

		lookIkWeight = Mathf.Lerp(lookIkWeight, targetLookIkWeight, Time.deltaTime * 10f);
	}

	bool centreFocus;

	/// <summary>
	/// Maps health fraction to phase. For example 0.8 gives One, exactly 0.7 gives Two, 0.5 gives
	/// Two, and 0.3 or less gives Three.
	/// </summary>
	Phase getPhase()
	{
		float p = damageable.GetCurrentHealthPercent();
		if (p > 0.7f) return Phase.One;
		if (p > 0.3f) return Phase.Two;
		return Phase.Three;
	}


	/// <summary>
	/// Runs after animation has posed the hands, so held pots follow the hand bones exactly each
	/// frame until throwPot clears the reference.
	/// </summary>
	void LateUpdate()
	{
		if (currentPotRight != null)
		{
			currentPotRight.transform.position = potHand.position;
			currentPotRight.transform.rotation = potHand.rotation;
		}

		if (currentPotLeft != null)
		{
			currentPotLeft.transform.position = potHandLeft.position;
			currentPotLeft.transform.rotation = potHandLeft.rotation;
		}
	}

	/// <summary>
	/// stateTimer is decremented here, so every state duration set in SetState is measured in
	/// physics seconds.
	/// </summary>
	void FixedUpdate()
	{
		pDist = PlayerGlobal.instance.transform.position - transform.position;
		pDistN = pDist.normalized;

		stateTimer -= Time.fixedDeltaTime;
		switch (GetState())
		{

			case AIState.Patrol:
				// Full orbit speed and radius with 0.97 friction per step.
				orbitRoom(1f, 1f, 0.97f);
				throwTimer += Time.fixedDeltaTime;
				break;
			case AIState.PrepTransform:
				// Throw and double counters are zeroed every step of PrepTransform, so the next
				// cycle starts with single throws and the mixed double-pot pattern.
				throwCounter = 0;
				doubleCounter = 0;
				if (stateTimer <= 0)
				{
					SetState(AIState.Transform);
				}
				// Orbit speed 0 and radius 0.8 pull the body inward to a fixed point while the
				// one-second timer runs out.
				orbitRoom(0f, 0.8f, 0.9f);
				break;
			case AIState.TeleportIn:
				orbitRoom(1f, 1f, 0.97f);
				if (stateTimer <= 0)
				{
					anim.SetBool("teleport", false);
					anim.SetTrigger("teleportin");
					SetState(AIState.TeleportEnd);
				}
				break;
			case AIState.PrepTeleport:
				orbitRoom(1f, 1f, 0.97f);
				if (stateTimer <= 0)
				{
					SetState(AIState.Teleport);
				}
				break;
			case AIState.Teleport:
				orbitRoom(1f, 1f, 0.97f);
				break;
			case AIState.TeleportEnd:
				rotateTowards(PlayerGlobal.instance.transform.position, 100f);
				break;
			case AIState.Shoot:
				lookIkWeight = Mathf.Lerp(lookIkWeight, targetLookIkWeight, Time.fixedDeltaTime * 2f);
				lookTowards(PlayerGlobal.instance.transform.position);
				// tripleShot is raised by the Anim_TenseShoot event; no shots fire until it
				// arrives and while the face is fully out.
				if (tripleShot)
				{
					if (!faceFullyOut && shotCount<3)
					{
						updateShoot();
					}

					// updateShoot sets stateTimer to 0.5 on the third shot, so Patrol resumes half
					// a second after it.
					if ((shotCount>=3)&&(stateTimer<=0))
					{
						tripleShot = false;
						SetState(AIState.Patrol);
					}
				}

				break;
			case AIState.PrepShoot:
					// While the face is out, the boss hops toward the player until the 5-second
					// PrepShoot timer ends.
					if (faceFullyOut)
					{
						hopChase();
					}
					if (stateTimer<=0)
					{
						anim.SetBool("faceout", false);
						anim.SetTrigger("potcannon");
						SetState(AIState.Laser);
					}
				break;
			case AIState.Laser:
				// cannonMode is enabled by Anim_CannonMode, which also restarts the 8-second
				// timer; when it runs out the end animation is triggered once.
				if (cannonMode)
				{
					bulletPhase();
				}
				if (cannonMode && stateTimer <= 0)
				{
					cannonMode = false;
					anim.SetTrigger("endanim");
				}

				break;

			case AIState.Dash:
				// Phase three adds mirrored spiral bullet shots along the dash.
				if (currentPhase == Phase.Three)
				{
					updateSpiral();
				}
				// Push power climbs at 7.5 per second and reaches 15 after about 2 seconds; the
				// last step can overshoot 15 slightly.
				if (dashPushPower < 15f)
				{
					dashPushPower += Time.fixedDeltaTime * 7.5f;
				}
				GrandmaPot.Push(transform.position, dashVector.normalized, dashPushPower);
			break;

			case AIState.PrepDash:
						if (dashPushPower < 15f)
						{
							dashPushPower += Time.fixedDeltaTime * 7.5f;
						}
						GrandmaPot.Push(transform.position, dashVector.normalized, dashPushPower);
			break;

			case AIState.Dead:
					// After death the body is drawn back to within 12 units of the room centre
					// until the pot drop event fires.
					deadCheck = roomCentre.position-transform.position;
					if (deadCheck.magnitude>12 && !deadDropDone)
					{
					transform.position = Vector3.Lerp(transform.position, roomCentre.position-deadCheck.normalized*12f, Time.fixedDeltaTime * 1f);
					}
				break;
		}



		// Phase is refreshed after the switch, so this step's state logic used last step's phase.
		currentPhase = getPhase();
	}

	void absorbAngle()
	{
		angle = transform.rotation.eulerAngles.y;
	}

		/// <summary>
		/// Wraps the base transition with logging and per-state entry actions.
		/// </summary>
		public override bool SetState(AIState newState)
		{
			Debug.Log("STATE CHANGE: " + newState + " FROM CURRENT STATE: " + GetState());

			// Entry actions below run only when the base reports an actual change, so re-entering
			// the current state resets nothing.
			bool changed = base.SetState(newState);

			if (changed)
			{
				switch (newState)
				{
				case AIState.Idle:
						absorbAngle();
						break;
					case AIState.Patrol:
						startThrow();
						absorbAngle();
						break;
					case AIState.PrepTeleport:
						stateTimer = 0.25f; //Time before re-teleporting
						break;
					case AIState.TeleportOut:
						break;
					case AIState.TeleportIn:
						stateTimer = 0.5f;
						break;
					case AIState.Teleport:
						anim.SetBool("teleport", true);
						lockSkirt();
						grannyCam.SetFocus(null);
						break;
					case AIState.TeleportEnd:
						// Arrival lands on a new orbit point and gives the camera back its focus
						// on the boss.
						transform.position = pickRandomTeleportPoint();
							grannyCam.SetFocus(transform);
							break;
					case AIState.Swim:
						break;
					case AIState.Laser:
						didPlayShoot = false;
							// Eight seconds of Laser, which Anim_CannonMode restarts once the
							// cannon animation is ready.
							stateTimer = 8f;
						break;
					case AIState.Slam:
							break;
					case AIState.SlamLeft:
							break;
					case AIState.SlamRight:
							break;
					case AIState.Interrupt:
							break;
					case AIState.Stunned:
							break;
					case AIState.Throw:
							break;
					// Stiffens the skirt, starts the spin and records the yaw the phase-three
					// spiral is measured from.
					case AIState.PrepDash:
						lockSkirt();
						anim.SetTrigger("spin");
						dashPushPower = 0f;
						spiralCounter = 0f;
						spiralStartAngle = angle;
						break;
					// Starts a fresh 1.5-second tween from the current position to a new orbit
					// point.
					case AIState.Dash:
						dashAnimPlaying = true;
						dashTween = 0f;
						dashStart = transform.position;
						dashPoint = pickRandomTeleportPoint();
						anim.SetBool("endanim", false);
						break;
					case AIState.PrepBirthChild:
						break;
					case AIState.BirthChild:
						break;
					case AIState.BeingBorn:
						break;
					case AIState.PrepTransform:
					// Resets dash and centre focus and gives one second of PrepTransform before
					// Transform.
					dashCount = 0;
					centreFocus = false;
						absorbAngle();
						anim.SetBool("endanim", false);
						stateTimer = 1f;
						break;
					case AIState.Transform:
					anim.SetBool("pot", true);

						break;
					// Sets up the triple shot: counters cleared, and look IK cut to 40% and set to
					// fade out so the face can aim.
					case AIState.Shoot:
						shotTimer = 0f;
						shotCount = 0;
						targetLookIkWeight = 0f;
						lookIkWeight *= 0.4f;
						anim.SetTrigger("shootsqueeze");
						break;
					case AIState.PrepShoot:
						anim.SetBool("faceout", true);
						stateTimer = 5f;
						break;
					// Defend is never a resting state; it forwards straight to Laser through a
					// nested SetState call.
					case AIState.Defend:
						anim.SetBool("faceout", false);
						anim.SetTrigger("potcannon");
						SetState(AIState.Laser);
						break;
					case AIState.Scream:
						anim.SetTrigger("cannontransform");
						break;
				}
			}



			// Runs whether or not the state changed, so leaving PrepShoot always stops the hop
			// animation and clears chasing.
			if (oldState == AIState.PrepShoot)
			{
				anim.SetBool("hop", false);
				chasing = false;
			}

			return changed;
		}

		/// <summary>
		/// Turns toward the player slowly only while grounded, and starts the hop animation once
		/// per chase.
		/// </summary>
		void hopChase()
		{
			if (!hopAir)
			{
				rotateTowards(PlayerGlobal.instance.transform.position, 2f);
			}
			if (!chasing)
			{

				anim.SetBool("hop", true);
				chasing = true;
			}
		}


	 /// <summary>
	 /// Advances decay each frame and writes it to every mesh's _Decay property; once it reaches 1
	 /// the listed renderers are disabled and the outer check stops further work.
	 /// </summary>
	 void updateDead()
	{
			if (decay<1f)
			{
			decay += Time.deltaTime / decayTime;
			for (int n= 0; n < dmgChar.mesh.Length; n++)
			{
				dmgChar.mesh[n].GetPropertyBlock(_propBlock);
				_propBlock.SetFloat("_Decay", decay);
				dmgChar.mesh[n].SetPropertyBlock(_propBlock);
			}

			if (decay >= 1f)
			{

                for (int n = 0; n < disableOnDead.Length; n++)
                {
                    disableOnDead[n].enabled = false;
                }
			}
			}
	}

	bool deadDropDone;
	public SoulEmerge soul;
	bool playedDeathDropSound;

	/// <summary>
	/// Ends the pull toward the room centre and hands over to the soul cutscene.
	/// </summary>
	public void Anim_DeadPotDropped()
	{
		deadDropDone = true;
			soul.StartCutscene();
	}


	/// <summary>
	/// Shake scales with the event value; the landing sound plays only on the first bounce.
	/// </summary>
	public void Anim_DeadPotDroppedBounce(float value)
	{
		ScreenShake.ShakeXY(4*value, 16*value, 16);

		if (!playedDeathDropSound)
		{
			playedDeathDropSound = true;
			SoundEngine.Event("GrandmaBoss_Death_PotHitFloor", gameObject);
		}
	}

	/// <summary>
	/// Stops IK, resets every bool and trigger parameter so no queued transition can override the
	/// death clip, then removes chasers, pots and held pots and freezes the player if still alive.
	/// </summary>
	public void OnDeath()
	{
		ikControl.masterWeight = 0f;
		SetState(AIState.Dead);
		foreach (AnimatorControllerParameter a in anim.parameters)
		{
			if (a.type == AnimatorControllerParameterType.Bool || a.type == AnimatorControllerParameterType.Trigger)
			{
				anim.SetBool(a.name, false);
			}
		}

		anim.SetTrigger("dead");

		for (int a = 0; a < chaserList.Count; a++)
		{
			if (chaserList[a] != null)
			{
				Destroy(chaserList[a].gameObject);
			}
		}
		chaserList.Clear();
		biped.enabled = false;
		ikControl.enabled = false;

		// Makes the body visible and solid again in case death came during a hidden teleport.
		Anim_Visible(1);
		GrandmaPot.DestroyAll();
		for (int a = 0; a < potList.Count; a++)
		{
			if (potList[a])
			{
				Destroy(potList[a]);
			}
		}

		if (currentPotRight)
		{
				Destroy(currentPotRight.gameObject);
		}
		if (currentPotLeft)
		{
			Destroy(currentPotLeft.gameObject);
		}
		ScreenFade.instance.SetColor(Color.white, false);
		ScreenFade.instance.FadeIn(0.5f, true);
		SoundEngine.Event("GrandmaBoss_Death", gameObject);

		if (PlayerGlobal.instance.IsAlive())
		{
			PlayerGlobal.instance.SetGodMode(true);
			PlayerGlobal.instance.PauseInput();
			PlayerGlobal.instance.ClearSpeed();
		}
	}

	bool leftHandSpell;
	bool rightHandSpell;
	int throwCounter;

	/// <summary>
	/// Alternates between explode and magic pots on each call, with an orange or green poof to
	/// match.
	/// </summary>
	public void Anim_SpawnPotInHand()
	{
		if (GetState() == AIState.Dead)
		{
			return;
		}
		// Only pots from the latest spawn are tracked, so OnDeath's loop destroys just those.
		potList.Clear();
		lastThrown = !lastThrown;
		GameObject potPrefab = lastThrown ? pot_explodePrefab : pot_MagicPrefab;
		GameObject test = Instantiate(potPrefab, potHand.position, Quaternion.identity);
		currentPotRight = test.GetComponent<HurlPot>();
		potList.Add(test);
		// Parenting the poof to the pot keeps the effect moving with it as LateUpdate pins the pot
		// to the hand.
		Instantiate(lastThrown ? poofPrefab : poofPrefabGreen, potHand.position+Vector3.up, Quaternion.identity).transform.SetParent(currentPotRight.transform, true);
		SoundEngine.Event("GrandmaBoss_PotAppear", gameObject);
	}

	/// <summary>
	/// Raises skirt elasticity to 0.8 for fast moves; Anim_SkirtReset restores 0.12.
	/// </summary>
	void lockSkirt()
	{
		skirt.m_Elasticity = 0.8f;
		skirt.UpdateParameters();
	}

	/// <summary>
	/// Throws the right-hand pot at the player unless rightHandSpell is set, then counts the throw,
	/// which also chooses the next state.
	/// </summary>
	public void Anim_ThrowPot()
	{
		if (lastThrown)
		{
			Anim_DoubleThrow(0);
		}
		else
		{
			throwPot(currentPotRight, !rightHandSpell);
		}
		increaseThrowCounter();
	}

	public void Anim_SkirtReset()
	{
		skirt.m_Elasticity = 0.12f;
		skirt.UpdateParameters();
	}

	/// <summary>
	/// Deactivating the object stops Update, FixedUpdate and all further events until it is
	/// reactivated.
	/// </summary>
	public void Anim_TransformIntoPot()
	{
		gameObject.SetActive(false);
		Instantiate(poofPrefabTeleport, centreBone.position, Quaternion.identity);
	}


	public void Anim_Teleport()
	{
		anim.SetBool("throw", false);
		SetState(AIState.TeleportIn);
	}

	public void Anim_ThrowTeleport()
	{
		Anim_Teleport();
	}

	/// <summary>
	/// Picks the next state after a teleport. In phase one it always patrols and throws; in later
	/// phases a counter of 1 or 3 leads to the triple shot and 2 leads back to Patrol.
	/// </summary>
	public void Anim_TeleportFinish()
	{
		if (throwCounter>4)
		{
			throwCounter = 0;
			SetState(AIState.PrepTransform);
		}
		else
		if (currentPhase==Phase.One)
		{
			SetState(AIState.Patrol);
		}
		else if (throwCounter == 1 ||throwCounter == 3)
		{
			SetState(AIState.Shoot);
		}
		else
		{
			SetState(AIState.Patrol);
		}

		Anim_SkirtReset();
	}

	/// <summary>
	/// Zeroes velocity and advances the orbit angle by 160 to 200 degrees, so the boss reappears
	/// roughly across the room at a radius within 3 units of roomRadius.
	/// </summary>
	Vector3 pickRandomTeleportPoint()
	{
		body.velocity = Vector3.zero;
		radiusPosition += Random.Range(160f, 200f);
		targetPosition = roomCentre.position + Quaternion.Euler(0f, radiusPosition, 0f) * centralVector.normalized * (roomRadius + Mathf.Sin(radiusSine) * 3f);
		return targetPosition;
	}
	void OnDrawGizmos()
	{
		Gizmos.DrawSphere(targetPosition, 1f);
	}

	/// <summary>
	/// Snaps the root onto the pot bone so the pot form starts where the animation left it.
	/// </summary>
	public void Anim_FinishedPotTransform()
	{
		transform.position = potExternalBone.position + potBoneoffset;
		SetState(AIState.PrepShoot);
	}

	public void Anim_IKOff()
	{
		targetLookIkWeight = 0f;
	}
	public void Anim_IKOn()
	{
		targetLookIkWeight = 1f;
	}

	bool faceFullyOut;

	public void Anim_FaceOut(int value)
	{
		faceFullyOut = value == 0 ? false : true;
	}

	/// <summary>
	/// Ends the pot form: hides the body, teleports out and clears the fire flag.
	/// </summary>
	public void Anim_Pot_FullTransform()
	{
		anim.SetBool("pot", false);
		Instantiate(poofPrefabTeleport, potExternalBone.position, Quaternion.identity);
		Anim_Visible(0);
		Anim_Teleport();
		isOnFire = false;
	}

	bool hopAir;

	/// <summary>
	/// Zero marks landing, with shake, impact effect, a pot pulse and sound; nonzero marks
	/// airborne, which stops hopChase turning.
	/// </summary>
	public void Anim_PotHop(int value)
	{
		if (value == 0)
		{
			hopAir = false;
			ScreenShake.ShakeXY(4f, 20f, 10, 0f, gameObject);
			Instantiate(potSlamImpactPrefab, transform.position, Quaternion.identity);
			GrandmaPot.Pulse(transform.position, 20f);
			SoundEngine.Event("GrandmaBoss_PotLand", gameObject);
		}
		else
		{
			hopAir = true;
		}
	}

	int doubleCounter;

	/// <summary>
	/// Spawns a pot in each hand, with the mix set by doubleCounter.
	/// </summary>
	public void Anim_PotAppearDouble()
	{
		if (GetState() == AIState.Dead)
		{
			return;
		}

		GameObject potPrefab;
		GameObject potPrefabB;
		GameObject poofOne;
		GameObject poofTwo;

		// 1 gives two explode pots, 2 gives two magic pots, and 0 or 3 and above gives right
		// explode and left magic. The spell flags send magic pots to the room centre instead of
		// the player.
		if (doubleCounter==1)
		{
			potPrefab = pot_explodePrefab;
			potPrefabB = pot_explodePrefab;
			leftHandSpell = false;
			rightHandSpell = false;
		}
		else if (doubleCounter == 2)
		{
			potPrefab = pot_MagicPrefab;
			potPrefabB= pot_MagicPrefab;
			leftHandSpell = true;
			rightHandSpell = true;
		}
		else
		{
			potPrefab = pot_explodePrefab;
			potPrefabB = pot_MagicPrefab;
			leftHandSpell = false;
			rightHandSpell = true;
		}

		poofOne = potPrefab == pot_explodePrefab ? poofPrefab : poofPrefabGreen;
		poofTwo = potPrefabB == pot_explodePrefab ? poofPrefab : poofPrefabGreen;



		potList.Clear();
		GameObject test = Instantiate(potPrefab, potHand.position, Quaternion.identity);
		currentPotRight = test.GetComponent<HurlPot>();
		potList.Add(test);
		Instantiate(poofOne, potHand.position + Vector3.up, Quaternion.identity).transform.SetParent(currentPotRight.transform, true);

		test = Instantiate(potPrefabB, potHandLeft.position, Quaternion.identity);
		currentPotLeft = test.GetComponent<HurlPot>();
		potList.Add(test);
		Instantiate(poofTwo, potHandLeft.position + Vector3.up, Quaternion.identity).transform.SetParent(currentPotLeft.transform, true);
		doubleCounter++;
		SoundEngine.Event("GrandmaBoss_PotAppear", gameObject);
	}

	/// <summary>
	/// Zero throws the right pot and anything else the left; only the left throw counts, so a pair
	/// adds one to throwCounter.
	/// </summary>
	public void Anim_DoubleThrow(int value)
	{
		if (value == 0)
		{
			throwPot(currentPotRight, !rightHandSpell);
		}
		else
		{
			throwPot(currentPotLeft, !leftHandSpell);
			increaseThrowCounter();
		}
	}

	/// <summary>
	/// Aims at the player or at a random point within 5 units of the room centre on x and z, then
	/// moves the pot into the room and clears its hand slot so LateUpdate stops pinning it.
	/// </summary>
	void throwPot(HurlPot pot, bool player)
	{
		lockSkirt();
		if (pot)
		{
			if (player)
			{
				pot.ThrowAt(PlayerGlobal.instance.transform.position);
			}
			else
			{
				Vector3 t = roomCentre.position;
				t.x += Random.Range(-5f, 5f);
				t.z += Random.Range(-5f, 5f);
				pot.ThrowAt(t);
			}

				pot.transform.SetParent(GameRoom.currentRoom ? GameRoom.currentRoom.transform : null);
			if (currentPotRight == pot)
			{
				currentPotRight = null;
			}
			else if (currentPotLeft == pot)
			{
				currentPotLeft = null;
			}
		}
	}

	/// <summary>
	/// For example the first throw makes 1 and leads to PrepTeleport, the second sets the double
	/// animation bool, and the fourth exceeds 3 and starts the dash instead of teleporting.
	/// </summary>
	void increaseThrowCounter()
	{
		throwCounter++;
		if (throwCounter >= 2)
		{
			anim.SetBool("double", true);
		}
		if (throwCounter > 3)
		{
			SetState(AIState.PrepDash);
		}
		else
		{
			SetState(AIState.PrepTeleport);
		}
	}

	/// <summary>
	/// Zero disables every renderer and collider cached in Start; any other value enables them all.
	/// </summary>
	public void Anim_Visible(int value)
	{
		Debug.Log("Grandma - visible: " + value);
		if (value == 0)
		{
			for (int a = 0; a < colliderList.Length; a++)
			{
				colliderList[a].enabled = false;
			}

			for (int a = 0; a < meshList.Length; a++)
			{
				meshList[a].enabled = false;
			}
		}
		else
		{
			for (int a = 0; a < colliderList.Length; a++)
			{
				colliderList[a].enabled = true;
			}

			for (int a = 0; a < meshList.Length; a++)
			{
				meshList[a].enabled = true;
			}
		}
	}
		public Collider potCollider;
		public Collider bodyCollider;

	public void Anim_HitboxBody(int value)
	{
		if (value == 0)
		{
			bodyCollider.enabled = false;
		}
		else
		{
			bodyCollider.enabled = true;
		}
	}

	public void Anim_HitboxPot(int value)
	{
		if (value == 0)
		{
			potCollider.enabled = false;
		}
		else
		{
			potCollider.enabled = true;
		}
	}

	public Transform centreBone;

	public void Anim_TeleportPoof()
	{
		Instantiate(poofPrefabTeleport, centreBone.position, Quaternion.identity);
	}

	/// <summary>
	/// Shake duration is 12 times the value, truncated to an int.
	/// </summary>
	public void Anim_HitShake(float value)
	{
		ScreenShake.ShakeXY(6f, 12 * value, (int)(12 * value) );
	}

	/// <summary>
	/// In phase three, a landing into the pot also fires an 8-bullet ring.
	/// </summary>
	public void Anim_LandIntoPot()
	{
		if (currentPhase==Phase.Three)
		{
			doPotShotCircle();
		}
		Anim_HitShake(1f);
	}

	bool tripleShot;
	public void Anim_TenseShoot()
	{
		tripleShot = true;
	}

	/// <summary>
	/// Starts the cannon spin from zero angle and tween and restarts the 8-second Laser timer.
	/// </summary>
	public void Anim_CannonMode()
	{
		cannonMode = true;
		bAngleAcc = cannonTween = 0f;
		stateTimer = 8f;
	}

	public void Anim_FireExplode()
	{
		detector.FireOff();
		hairFire.Play();
	}

	public void Anim_StopHairFire()
	{
		hairFire.Stop();
	}

	int dashCount;

	public void Anim_DashPrepped()
	{
		SetState(AIState.Dash);
	}

	public void Anim_FinishedDash()
	{
		Anim_SkirtReset();
		SetState(AIState.PrepTransform);
	}

	public void Anim_FocusCentre()
	{
		absorbAngle();
		centreFocus = true;
	}

	bool dashAnimPlaying;

	/// <summary>
	/// Runs the 1.5-second dash along dashCurve while facing back toward the start, and triggers
	/// the end animation once at the halfway point.
	/// </summary>
	void updateDash()
	{
		dashVector = dashPoint - dashStart;
		rotateTowards(dashStart);
		if (dashTween < 1f)
		{
			dashTween += Time.deltaTime / 1.5f;
			if (dashTween >= 0.5f && dashAnimPlaying)
			{
				anim.SetTrigger("endanim");
				dashAnimPlaying = false;
			}
			body.MovePosition(dashStart+dashVector*dashCurve.Evaluate(dashTween));
		}
	}

	/// <summary>
	/// Springs the rigidbody toward a point on a moving circle when more than 1 unit away, damps by
	/// friction each step and clamps speed to maxSpeed.
	/// </summary>
	void orbitRoom(float orbitSpeedMulti = 1f, float radiusMulti = 1f, float friction = 0.97f)
	{
			radiusSine += Time.fixedDeltaTime;
			radiusPosition += Time.fixedDeltaTime * orbitSpeed * orbitSpeedMulti;
		targetPosition = roomCentre.position + Quaternion.Euler(0f, radiusPosition, 0f) * centralVector.normalized * (roomRadius+Mathf.Sin(radiusSine)*3f) * radiusMulti;
		Vector3 t = targetPosition - transform.position;
		// Inside 1 unit no pull is added, so friction alone settles the body.
		if (t.magnitude>1f) body.velocity += t * accel;
			body.velocity *= friction;
			if (body.velocity.magnitude > maxSpeed)
			{
				body.velocity = body.velocity.normalized * maxSpeed;
			}
		}

	float pAngle;

	float angleSine;
	/// <summary>
	/// Skipped while dashing so head IK does not fight the spin animation.
	/// </summary>
	void lookTowards(Vector3 p, float lerpSpeed = 1f)
	{
		AIState st = GetState();
		if (st==AIState.Dash || st == AIState.PrepDash)
		{
			return;
		}
		ikControl.LookAt(p, lookIkWeight);
	}

	/// <summary>
	/// Yaw comes from atan2 of the direction's x and z, eased at lerpSpeed, with a sway of up to 10
	/// degrees either way. Called from FixedUpdate, Time.deltaTime there returns the fixed step.
	/// </summary>
	void rotateTowards(Vector3 p, float lerpSpeed = 1f)
	{
		Vector3 diff = p - transform.position;
		Vector3 n = diff.normalized;
		angleSine += Time.deltaTime * 2f;
		pAngle = Mathf.Atan2(n.x, n.z) * Mathf.Rad2Deg;
		angle = Mathf.LerpAngle(angle, pAngle, Time.deltaTime * lerpSpeed);
			transform.rotation = Quaternion.Euler(0f, angle + Mathf.Sin(angleSine) * 10f, 0f);
	}

	void startThrow()
	{
		throwTimer = 0f;
		anim.SetTrigger("throw");
	}

	/// <summary>
	/// Builds maxBullets inactive bullets up front so the cannon only activates and repositions
	/// them.
	/// </summary>
	void setupBullets()
	{
		bulletList = new GrandmaBullet[maxBullets];
		GameObject temp;
		for (int a = 0; a < maxBullets; a++)
		{
			temp = Instantiate(mageBulletPrefab, potExternalBone.position+potExternalBone.up*4.5f, Quaternion.identity);
			bulletList[a] = temp.GetComponent<GrandmaBullet>();
			bulletList[a].PreSpawn();
			if (bulletParticles)
			{
				bulletList[a].externalParticles = bulletParticles;
			}
			temp.SetActive(false);
		}
	}

	public GameObject mageBulletPrefab;

	float angleBetweenBullets = 15f;

	int maxBullets = 80;

	GrandmaBullet[] bulletList;
	int bulletIndex;

	/// <summary>
	/// Spins through spinCurve times 1080 degrees over 8 seconds and fires each time the spin gets
	/// more than 15 degrees past the last shot.
	/// </summary>
	void bulletPhase()
	{
		cannonTween += Time.fixedDeltaTime / 8;
		bulletAngle = spinCurve.Evaluate(cannonTween) * 360f * 3f;

		// For example bulletAngle 31 with bAngleAcc 15 gives minus 16, below minus 15, so one shot
		// fires and bAngleAcc becomes 30; at most one shot fires per step.
		if (bAngleAcc - bulletAngle < -angleBetweenBullets)
		{
			bAngleAcc += angleBetweenBullets;
			doShot();
		}
		transform.rotation = Quaternion.Euler(0f, angle + bulletAngle, 0f);
	}

	public ParticleSystem bulletParticles;


	/// <summary>
	/// Takes the next pooled bullet in ring order, plays the fire sound once per Laser, and nudges
	/// the boss forward with camera recoil.
	/// </summary>
	void doShot()
	{
		if (!didPlayShoot)
		{
			didPlayShoot = true;
			SoundEngine.Event("GrandmaBoss_PotFire", gameObject);
		}

		// A bullet still active is skipped, but the index still advances, so that slot's shot is
		// dropped.
		if (!bulletList[bulletIndex].gameObject.activeInHierarchy)
		{
			bulletList[bulletIndex].gameObject.SetActive(true);
			bulletList[bulletIndex].transform.position = potExternalBone.position + potExternalBone.up * 4.5f;
			Vector3 forward = potExternalBone.up;
			forward.y = 0f;
			bulletList[bulletIndex].Shoot(forward, 1f);
		}
		bulletIndex++;
		if (bulletIndex >= maxBullets)
		{
			bulletIndex = 0;
		}
		transform.position += transform.forward * 0.25f;

		ScreenShake.Recoil(transform.forward, 3f, 2);
	}

	bool cannonMode;

	public AnimationCurve spinCurve;

	float cannonTween;
	float bulletAngle;
	float bAngleAcc;

	const float maxCannonTime = 8f;

	bool didPlayShoot;

	float spiralAngle;
	float spiralCounter;
	float spiralShotArc = 20f;
	float spiralStartAngle;

	public AnimationCurve spiralCurve;

	float shotTimer;

	public GameObject bulletPrefab;

	float timeBetweenShots = 0.3f;

	int shotCount;

	/// <summary>
	/// For example spiralAngle 45 with counter 0 fires at plus and minus 20, the next step at plus
	/// and minus 40, and then stops because 40 is not below 25.
	/// </summary>
	void updateSpiral()
	{
		spiralAngle = spiralCurve.Evaluate(dashTween) * 180f;
		if (spiralCounter<spiralAngle-spiralShotArc)
		{
			spiralCounter += spiralShotArc;
			doSpiralShot(false);
			doSpiralShot(true);
		}
	}


	float spiralAngleSpeed = 180f;

	/// <summary>
	/// Fires from 4 units out along the spiral direction plus 4 along the dash, at floor height
	/// plus 0.5.
	/// </summary>
	void doSpiralShot(bool flip)
	{
		float angleMod = spiralCounter;
		if (flip) angleMod = -angleMod;

		Vector3 forward = Quaternion.Euler(0f, angleMod + spiralStartAngle+90f, 0f) * Vector3.right;

		Vector3 spiralPoint = transform.position + forward * 4 + dashVector.normalized*4;
		spiralPoint.y = roomCentre.position.y + 0.5f;
		Bullet temp = Instantiate(mageBulletPrefab, spiralPoint, Quaternion.identity).GetComponent<Bullet>();
		if (temp)
		{
			temp.Shoot(forward, 1f);
		}
	}

	void doPotShot(float angle)
	{
		Vector3 forward = Quaternion.Euler(0f, angle, 0f) * Vector3.right;

		Vector3 spiralPoint = potBone.position + forward * 3;
		spiralPoint.y = roomCentre.position.y + 0.5f;
		Bullet temp = Instantiate(mageBulletPrefab, spiralPoint, Quaternion.identity).GetComponent<Bullet>();
		if (temp)
		{
			temp.Shoot(forward, 1f);
		}
	}

	/// <summary>
	/// Eight shots 45 degrees apart, turned by the current yaw.
	/// </summary>
	void doPotShotCircle()
	{
		for (float a = 0f; a < 360f; a+=45f)
		{
			doPotShot(a+angle);
		}
	}

	/// <summary>
	/// Every 0.3 seconds launches a projectile from the pot up into the room; the remainder of
	/// shotTimer carries over so the spacing stays even.
	/// </summary>
	void updateShoot()
	{
		shotTimer += Time.deltaTime;
		if (shotTimer >= timeBetweenShots)
		{
			shotCount++;
			if (shotCount >= 3)
			{
				stateTimer = 0.5f;
			}
			shotTimer -= timeBetweenShots;
			GameObject poo = Instantiate(bulletPrefab, potExternalBone.position + Vector3.up * 1f, Quaternion.identity);
			poo.transform.SetParent(GameRoom.GetCurrentContents());
			ChaserBullet cb = poo.GetComponent<ChaserBullet>();
				if (cb)
				{
					cb.ShootUp(transform.position, 3f);
					// Landing delay grows with each shot, 1, 2 and then 3 seconds, so the three
					// drops arrive one after another.
					cb.SetTargetPos(getDropTarget(), 1f + (shotCount - 1) * 1f);
				}
				else
				{
					HurlPot pot = poo.GetComponent<HurlPot>();
					if (pot)
					{
						pot.ThrowAt(getDropTarget());
					}
				}
			ScreenShake.Recoil(Vector3.up, 5f, 12);
			SoundEngine.Event("PotMimicFire", gameObject);
		}
	}

	public Vector3[] dropPoints;

	int dropIndex;

	/// <summary>
	/// Increments before reading, so the first target used is index 1, wrapping to 0 after the last
	/// point.
	/// </summary>
	Vector3 getDropTarget()
	{
		dropIndex++;
		if (dropIndex >= dropPoints.Length) dropIndex = 0;
		return roomCentre.position + dropPoints[dropIndex];
	}

	/// <summary>
	/// Cyan spheres mark drop targets and red cubes the last dash start and end points.
	/// </summary>
	protected override void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.cyan;
		for (int a = 0; a < dropPoints.Length; a++)
		{
			Gizmos.DrawSphere(roomCentre.position + dropPoints[a], 1);
		}

		Gizmos.color = Color.red;
		Gizmos.DrawCube(dashStart, Vector3.one);
		Gizmos.DrawCube(dashPoint, Vector3.one);
	}
}
