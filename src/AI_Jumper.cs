/*
 * An enemy AI that takes turns between throwing a boomerang and jumping to a node near the player,
 * and lands each jump with a slam. Update dispatches on the inherited state, and SetState runs the
 * entry effects of each state. The Anim_* methods, called as animation events, move the AI from
 * the prep states into the action states, so the state machine depends on the animator reaching
 * those events. MSG_BoomReturn catches the boomerang at once if the jump has finished; otherwise
 * doSlam catches it on landing. The shadow gets its height from a physics-step raycast and follows
 * x/z in LateUpdate.
 */
using UnityEngine;
using Pathfinding;

public class AI_Jumper : AI_Brain {

	/// <summary>
	/// The node locked as the current jump destination. It is unlocked before a new node is grabbed
	/// and again on destroy.
	/// </summary>
	GameNode currentNode;
	public float minRange;
	public float maxRange;
	public GameObject shadow;
	Vector3 shadowPos;

	/// <summary>
	/// The shadow was reparented away in Start, so it is no longer a child and has to be destroyed
	/// here.
	/// </summary>
	void OnDestroy(){
		if (currentNode) {
			currentNode.Unlock ();
		}
		currentNode = null;
		if (shadow) {
			Destroy (shadow);
		}
	}

	/// <summary>
	/// The shadow and the thrown boomerang sit outside this object's hierarchy, so they are hidden
	/// and shown together with the enemy.
	/// </summary>
	protected override void OnDisable(){
		base.OnDisable ();
		if (shadow) {
			shadow.SetActive(false);
		}
		if (boomerInstance != null){
			boomerInstance.gameObject.SetActive (false);
		}
	}

	protected override void OnEnable(){
		base.OnEnable ();
		if (shadow){
			shadow.SetActive (true);
		}
		if (boomerInstance != null) {
			boomerInstance.gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// Fails if the height difference is over 2 units, then needs the 3D distance to lie strictly
	/// between minRange and maxRange. Example: with ranges 3 and 10, a player 5 away at the same
	/// height is in range; 5 away and 3 units higher is not.
	/// </summary>
	bool inRange(){
		float d = Vector3.Distance (transform.position, PlayerGlobal.instance.transform.position);
		if (Mathf.Abs (transform.position.y - PlayerGlobal.instance.transform.position.y) > 2f)
			return false;
		return d > minRange && d < maxRange;
	}

	/// <summary>
	/// justShot is set on entering PrepShoot and cleared on entering PrepJump, which stops two
	/// throws in a row. jumpRowCount counts consecutive jump choices and is reset to 0 by doCatch.
	/// </summary>
	bool justShot = false;
	int jumpRowCount = 0;

	public AnimationCurve jumpCurve;
	public float jumpTime;
	public float maxJumpDist;

	/// <summary>
	/// Progress of the current jump, from 0 to 1. MSG_BoomReturn also reads it: a value of 1 or
	/// more means the enemy is on the ground.
	/// </summary>
	float jumpTween = 0f;
	Vector3 startJump;
	Vector3 endJump;

	AILookAtIK ikLook;
	RootMotion.FinalIK.BipedIK bipedScript;
	float ikWeight = 0f;
	Vector3 lookTarget;
	/// <summary>
	/// Set when the boomerang returns mid-jump; doSlam consumes it on landing.
	/// </summary>
	bool shouldCatch = false;

	public ParticleSystem dustRing;
	public GameObject slamImpactPrefab;
	public Renderer headBoomerang;
	public Renderer leftHandBoomerang;
	public Renderer rightHandBoomerang;
	/// <summary>
	/// True while a thrown boomerang is out; decideAttack picks a jump instead of a new throw while
	/// it is set.
	/// </summary>
	bool boomerActive = false;
	Boomerang boomerInstance;
	public GameObject boomerangPrefab;
	public Transform boomTransform;

	protected override void Start(){
		base.Start ();
		ikLook = GetComponent<AILookAtIK> ();
		bipedScript = GetComponent<RootMotion.FinalIK.BipedIK> ();
		DamageableCharacter dc = GetComponent<DamageableCharacter> ();
		if (dc) {
			dc.SetDrownDelay (0.5f);
			dc.SetDrownTween (3f);
		}
		if (shadow) {
			// Reparenting to the room contents keeps the shadow from inheriting this enemy's
			// movement and rotation.
			shadow.transform.SetParent (GameRoom.GetCurrentContents());
		}
	}

	void FixedUpdate(){
		if (shadow) {
			RaycastHit hit;
			// Casts up to 50 units down onto solid layers and places the shadow 0.1 above the hit.
			// If the ray misses, the shadow keeps its last height.
			if (Physics.Raycast (transform.position, Vector3.down, out hit, 50f, Globals.instance.solidLayers)){
				shadowPos = hit.point;
				shadowPos.y += 0.1f;
				shadow.transform.position = shadowPos;
			}
		}
	}
	void LateUpdate(){
		if (shadow) {
			// Runs after movement, so the shadow's x/z match this frame's position while its
			// height stays at the last raycast value.
			shadowPos.x = transform.position.x;
			shadowPos.z = transform.position.z;
			shadow.transform.position = shadowPos;
		}
	}

	float aimTimer = 0f;

	void Update(){
		// Anim_AimThrowHop sets this to 1, and it drains over 0.2 s. During that window the enemy
		// rotates quickly using the player-to-self direction.
		if (aimTimer > 0f) {
			aimTimer -= Time.deltaTime / 0.2f;
			control.UpdateRotation (Time.deltaTime * 8f, (transform.position - PlayerGlobal.instance.transform.position).normalized, 180f);
		}
		if (stateTimer > 0f) {
			stateTimer -= Time.deltaTime;
		}
		// Interrupt, DecideAttack and Slam wait for stateTimer to run out and then call
		// decideAttack. The prep states and Shoot only steer IK and wait for animation events or
		// the boomerang.
		switch (GetState ()) {
		case AIState.Idle:
			updateIdle ();
			break;
		case AIState.Interrupt:
			if (stateTimer <= 0)
				decideAttack ();
			break;
		case AIState.BackStep:
			control.UpdateRotation (Time.deltaTime * 4f, (transform.position - PlayerGlobal.instance.transform.position).normalized, 180f);
			break;
		case AIState.DecideAttack:
			stopLookingAtPlayer (0.1f);
			if (stateTimer <= 0)
				decideAttack ();
			break;
		case AIState.Slam:
			if (stateTimer <= 0)
				decideAttack ();
			break;
		case AIState.PrepJump:
			lookAtPlayer ();
			break;
		case AIState.Jump:
			stopLookingAtPlayer ();
			updateJump ();
			break;
		case AIState.PrepShoot:
			lookAtPlayer ();
			checkShouldJump ();
			break;
		case AIState.Shoot:
			updateWaitForBoomerReturn ();
			break;
		}
		updateIk ();
	}

	void checkShouldJump(){
		// Jumps instead only while the boomerang is still on the head, the player is out of range,
		// and no more than 2 jumps have been chosen in a row.
		if (headBoomerang.enabled && !inRange () && jumpRowCount <= 2) {
			SetState (AIState.PrepJump);
		}
	}

	Vector3 targetLoc;

	public override bool SetState (AIState newState){
		// The entry effects below run only when the base class accepts the transition.
		bool success = base.SetState (newState);
		if (success) {
			switch (newState) {
			case AIState.BackStep:
				anim.SetTrigger ("hop");
				break;
			case AIState.PrepJump:
				Debug.Log ("Wants to jump");
				anim.SetTrigger ("jump");
				justShot = false;
				break;
			case AIState.Jump:
				jumpTween = 0f;
				startJump = transform.position;
				if (currentNode) {
					currentNode.Unlock ();
				}
				// Looks for a node near the player within maxJumpDist and passes in the previous
				// node. With no node found, endJump equals startJump, so the enemy jumps in place
				// and still slams.
				currentNode = GameNode.GrabClosestNodeToNear(transform.position, PlayerGlobal.instance.transform.position, maxJumpDist, currentNode);
				if (currentNode) {
					currentNode.Lock ();
					endJump = currentNode.transform.position;
				} else {
					endJump = transform.position;
				}
				break;
			case AIState.Slam:
				ScreenShake.ShakeXY (4f, 20f, 12, 0f, gameObject);
				doSlam ();
				// Update calls decideAttack once this half second has passed.
				stateTimer = 0.5f;
				break;
			case AIState.PrepShoot:
				justShot = true;
				// If the left hand already holds the boomerang, the skip variant of the throw
				// animation is triggered.
				if (leftHandBoomerang.enabled) {
					anim.SetTrigger ("boomerang_skip");
				} else {
					anim.SetTrigger ("boomerang");
				}
				break;
			case AIState.Shoot:
				SoundEngine.Event ("BoomerWaitVoice", gameObject);
				break;
			}
		}
		return success;
	}

	void updateIdle(){
		// Seeing the player starts a back-step. Otherwise the look animation replays every 5 to 10
		// seconds.
		if (CanSeePlayer (fov, false)) {
			SetState (AIState.BackStep);
		} else {
			if (stateTimer <= 0f) {
				anim.SetTrigger ("look");
				stateTimer = 5f + Random.Range (0f, 5f);
			}
		}
	}

	void decideAttack(){
		// Shoots when the player is in range and the last action wasn't a throw, or when more than
		// one jump has been chosen in a row. Example: with jumpRowCount at 2, it shoots even with
		// the player out of range. If a boomerang is already out, it jumps instead. Every jump
		// choice increments the count.
		if ((inRange ()&&!justShot) || jumpRowCount > 1) {
			if (!boomerActive) { //don't shoot if already throwing boom
				SetState (AIState.PrepShoot);
			}else{
				jumpRowCount++;
				SetState (AIState.PrepJump);
			}
		} else {
			jumpRowCount++;
			SetState (AIState.PrepJump);
		}
	}

	void OnDrawGizmos(){
		Gizmos.DrawWireSphere (transform.position, maxJumpDist);
	}

	void updateJump(){
		control.UpdateRotation (Time.deltaTime * 5f, (transform.position - PlayerGlobal.instance.transform.position).normalized, 180f);
		// Progress advances by 1/jumpTime per second, and the curve turns it into the lerp factor.
		// On the last frame, the tween may be slightly past 1 when the curve is evaluated.
		jumpTween += Time.deltaTime / jumpTime;
		transform.position = Vector3.Lerp (startJump, endJump, jumpCurve.Evaluate(jumpTween));
		if (jumpTween >= 1f) {
			SetState (AIState.Slam);
		}
	}

	public void MSG_BoomReturn(){
		shouldCatch = true;
		// Catches immediately if grounded; otherwise the flag is left for doSlam.
		if (jumpTween >= 1f) {
			doCatch ();
		}
	}

	void doCatch(){
		shouldCatch = false;
		boomerActive = false;
		anim.SetBool ("has_boomer", false);
		jumpRowCount = 0;
		anim.Play ("Boomer_catch");
		Anim_GrabBoomerangOnReturn ();
	}

	#region animations

	/// <summary>
	/// Ignored during Interrupt. For the flight the enemy moves to the Corpses layer and gets 3 s
	/// of invulnerability; doSlam restores the Enemy layer and clears the invulnerability.
	/// </summary>
	public void Anim_DoJump(){
		if (GetState () != AIState.Interrupt) {
			control.AbsorbCurrentAngle ();
			emitDustRing ();
			SetState (AIState.Jump);
			gameObject.layer = LayerMask.NameToLayer ("Corpses");
			damageable.SetInvul (3f);
		}
	}

	public void Anim_StartSlam(){
		
	}

	public void Anim_StartThrowAnim(){
		SoundEngine.Event ("BoomerBoomerangPrep", gameObject);
	}

	void updateIk(){
		ikLook.LookAt (lookTarget, ikWeight);
	}

	void lookAtPlayer(){
		if (PlayerGlobal.instance == null) {
			return;
		}
		// The left-hand IK weight ramps up over 0.5 s and the rotation weight mirrors it. The head
		// look weight rises over 1 s.
		if (bipedScript.solvers.leftHand.IKPositionWeight < 1f) {
			bipedScript.solvers.leftHand.IKPositionWeight += Time.deltaTime / 0.5f;
		}
		bipedScript.solvers.leftHand.IKRotationWeight = bipedScript.solvers.leftHand.IKPositionWeight;
		lookTarget = Vector3.Lerp (lookTarget, PlayerGlobal.instance.transform.position, Time.deltaTime * 10f);
		if (ikWeight < 1f) {
			ikWeight += Time.deltaTime;
		} else {
			ikWeight = 1f;
		}
	}

	void lookAtBoomer(){
		// Does nothing until a boomerang has been spawned. The left-hand weight fades over 0.5 s
		// while the head tracks the boomerang.
		if (boomerInstance) {
			Transform target = boomerInstance.transform;
			if (bipedScript.solvers.leftHand.IKPositionWeight > 0f) {
				bipedScript.solvers.leftHand.IKPositionWeight -= Time.deltaTime / 0.5f;
			}
			bipedScript.solvers.leftHand.IKRotationWeight = bipedScript.solvers.leftHand.IKPositionWeight;
			lookTarget = Vector3.Lerp (lookTarget, target.position, Time.deltaTime * 10f);
			if (ikWeight < 1f) {
				ikWeight += Time.deltaTime;
			} else {
				ikWeight = 1f;
			}
		}
	}

	void stopLookingAtPlayer(float time = 0.5f){
		if (ikWeight > 0f) {
			// Fades over `time` seconds. The weight can dip below 0 for one frame before the next
			// call clamps it.
			ikWeight -= Time.deltaTime / time;
		} else {
			ikWeight = 0f;
		}
	}

	void emitDustRing(){
		Debug.Log ("EMIT: ");
		if (dustRing) {
			dustRing.Emit (20);
		}
	}

	void doSlam(){
		SoundEngine.Event ("BoomerLand", gameObject);
		SoundEngine.Event ("BoomerWaitVoice", gameObject);
		if (slamImpactPrefab) {
			// The impact spawns at dustRing's position, so dustRing must be assigned whenever
			// slamImpactPrefab is.
			Instantiate (slamImpactPrefab, dustRing.transform.position, Quaternion.Euler(-90f,0f,0f));
		}
		gameObject.layer = LayerMask.NameToLayer ("Enemy");
		damageable.SetInvul (0f);
		// On landing, a pending return is caught. If the boomerang is still out, the enemy waits
		// in Shoot.
		if (shouldCatch) {
			doCatch ();
		} else {
			if (boomerActive) {
				SetState (AIState.Shoot);
			}
		}
	}

	public void Anim_BoomerangStart(){
		// Moves the visible boomerang from the head to the left hand, but only during PrepShoot.
		if (GetState () == AIState.PrepShoot) {
			headBoomerang.enabled = false;
			rightHandBoomerang.enabled = false;
			leftHandBoomerang.enabled = true;
		}
	}

	public void Anim_SnapBoomerangBackOn(){
		headBoomerang.enabled = true;
		rightHandBoomerang.enabled = false;
		leftHandBoomerang.enabled = false;
		// After the boomerang is back on the head, the enemy either starts a jump or picks its
		// next attack.
		checkShouldJump ();
		if (GetState () != AIState.PrepJump) {
			decideAttack ();
		}
	}

	public void Anim_GrabBoomerangOnReturn(){
		SoundEngine.Event ("BoomerGrab", gameObject);
		headBoomerang.enabled = false;
		rightHandBoomerang.enabled = true;
		leftHandBoomerang.enabled = false;
		// Holds the boomerang in the right hand at half look weight. stateTimer 0.25 delays the
		// next decideAttack when in a timed state.
		ikWeight = 0.5f;
		ikLook.LookAt (lookTarget, ikWeight);
		stateTimer = 0.25f;
	}

	public void Anim_BoomerThrow(){
		if (GetState () == AIState.PrepShoot) {
			shoot ();
			headBoomerang.enabled = false;
			rightHandBoomerang.enabled = false;
			leftHandBoomerang.enabled = false;
			anim.SetBool ("has_boomer", true);
			boomerActive = true;
			// The jump starts right after the release, so every throw is followed by a jump.
			SetState(AIState.PrepJump);
		}
	}

	void shoot(){
		SoundEngine.Event ("BoomerThrow", gameObject);
		GameObject boomObj = Instantiate (boomerangPrefab, boomTransform.position, Quaternion.identity);
		// The projectile copies this enemy's scale. It aims at a point 20 units ahead and 1.5
		// units up, using boomTransform's yaw.
		boomObj.transform.localScale = transform.localScale;
		boomerInstance = boomObj.GetComponent<Boomerang> ();
		if (boomerInstance) {
			boomerInstance.Throw (transform, transform.position + transform.forward * 20f + Vector3.up * 1.5f, boomTransform.rotation.eulerAngles.y);
		}
	}

	public void Anim_AimThrowHop(){
		aimTimer = 1f;
		targetLoc = PlayerGlobal.instance.transform.position;
	}

	void updateWaitForBoomerReturn(){
		lookAtBoomer ();
	}
	#endregion

	public void Anim_HopLand(){
		decideAttack ();
	}

	public void GetHit(){
		// The hit animation is skipped mid-jump. A hit while idle makes the enemy back-step.
		if (GetState () != AIState.Jump) {
			anim.SetTrigger ("hit");
		}
		if (GetState () == AIState.Idle) {
			SetState (AIState.BackStep);
		}
	}

	public void Stagger(){
		// Ignored during Jump and Shoot. Otherwise the enemy is held in Interrupt for 0.25 s, and
		// then Update calls decideAttack.
		if (GetState () != AIState.Jump) {
			if (GetState () != AIState.Shoot) {
				Debug.Log ("Stagger");
				anim.SetTrigger ("stagger");
				SetState (AIState.Interrupt);
				stateTimer = 0.25f;
			}
		}
	}

	public void Anim_BeginJumpAnim(){
		SoundEngine.Event ("BoomerJump", gameObject);
	}

	public void OnDeath(){
		SetState (AIState.Dead);
	}
}
