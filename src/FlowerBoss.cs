/*
 * Runs a boss state machine from FixedUpdate. Each step counts down stateTimer, checks for a
 * landing, runs the current state's update and applies a decaying spin whose normalized speed goes
 * to the sound engine. The cycle is PrepDash → Dash → PrepAttack → Attack → SwordSlam (six
 * seconds) → PrepDash. PrepDash moves to the room edge opposite the player. Dash charges at the
 * player until a wall hit or a 10 s failsafe. PrepAttack stops, roots the vines and spawns bush
 * rings. Attack hovers at the centre, sending tracking roots until all vines are injured. OnDeath
 * switches to the LastStand states, which keep spawning roots under the player. SetState undoes
 * the old state's vine and physics changes first.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlowerBoss : _BOSS
{
	public Transform roomCenter;
	public float roomRadius = 25;
	public GameObject rootPrefab;
	private List<RootAttack> rootList = new List<RootAttack>();
	private bool groundFlag = true;
	
	public float slamRotationSpeed;
	public float slamRotationAccel = 2f;
	private VineTentacleControl vines;
	private CameraFocusObject camFocus;
	private GroundSensor groundSensor;
	private ObjectRing leafRing;

	public GameObject bushPrefab;
	private List<GrowBush> bushList = new List<GrowBush>();

	// Start is called before the first frame update
    protected override void Start()
    {
		base.Start();
		vines = GetComponentInChildren<VineTentacleControl>();
		// Facing comes from rotationSpeed in FixedUpdate, so control must not rotate the body.
		control.SetShouldUpdateRotation(false);

		camFocus = GetComponent<CameraFocusObject>();
		// The camera focus is switched on only by Engage.
		camFocus.enabled = false;
		groundSensor = GetComponent<GroundSensor>();
		leafRing = GetComponentInChildren<ObjectRing>();
	}

    private float rotationSpeed;
    private float bigDashFailsafe = 0;
    // Update is called once per frame
    private void Update()
    {
		if (GetState() == AIState.Attack)
		{
			// In Attack, height eases toward 8 while x and z are snapped to the room centre;
			// control and gravity are off in this state.
			transform.position = Vector3.Lerp(transform.position, 
				new Vector3(roomCenter.position.x, 8, roomCenter.position.z), Time.deltaTime * 3);
			transform.position = new Vector3(roomCenter.position.x, transform.position.y, roomCenter.position.z);
		}
    }
    private bool lessThanHalfHP = false;

    private void FixedUpdate()
    {
	    if (stateTimer > 0)
	    {
		    stateTimer -= Time.fixedDeltaTime;
	    }
	    checkGroundFlag();
	    updateState();
	    
	    // rotationSpeed is degrees per second, losing 2% each physics step.
	    transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y + rotationSpeed * Time.fixedDeltaTime, 0);
	    rotationSpeed *= 0.98f;
		// Spin over twice slamRotationSpeed, capped at 1; e.g. slam speed 10 and spin 5 gives
		// 0.25.
		float speedPercent = rotationSpeed / (slamRotationSpeed*2f);
		if (speedPercent > 1)
		{
			speedPercent = 1;
		}
		SoundEngine.SetFloat("PlantSpeed", speedPercent);
    }

    private void openLeaves()
    {
	    leafRing.Open();
    }

    private void closeLeaves()
    {
		leafRing.Close();
    }

    private void GetHit()
    {
	    if (combatEngagement != null && !combatEngagement.IsInCombat())
	    {
		    Engage();
	    }
    }
    private void checkGroundFlag()
    {	
		// groundFlag drops while airborne, so land runs once, on the first grounded step
		// afterwards.
		if (groundSensor.IsOnGround())
		{
			if (!groundFlag)
			{
				land();
			}
		}
		else
		{
			groundFlag = false;
		}
    }

    private void land()
    {
		Debug.Log("LAND");
	    groundFlag = true;
	    ScreenShake.ShakeXY(4, 30, 16);
    }

    public void Engage()
    {
	    camFocus.enabled = true;

	    SetState(AIState.PrepDash);
    }
    public override bool SetState(AIState newState)
    {
	    Debug.Log("Set state: " + newState);

	    var oldState = GetState();
	    bool result = false;
	    // Cleanup and entry actions happen only when the base accepts the change; otherwise
	    // nothing changes and false is returned.
	    if (base.SetState(newState))
	    {
		    if (oldState == AIState.SwordSlam)
		    {
			    vines.EndSlams();
		    }
		    else if (oldState == AIState.Attack)
		    {
			    vines.EndRooting();
			    control.enabled = true;
			    body.useGravity = true;
		    }

		    result = true;
		    switch (newState)
		    {
			    case AIState.PrepDash:
				    SoundEngine.Event("PlantStartSpinPhase", gameObject);
				    destroyBushes();
				    // This is the only place the flag is set, and it only ever becomes true here.
				    if (GetHealth().GetCurrentHealth() < GetHealth().maxHealth/2)
				    {
					    lessThanHalfHP = true;
				    }

				    control.slowDownMultiplier = 0.9f;
				    currentTargetPos = getRoomEdgePosition();
				    pathfinder.MoveToPoint(currentTargetPos, 2);
				    break;
			    case AIState.Dash:
				    // The 10 s failsafe ends a dash that never hits a wall. For the first 0.1 s,
				    // updateDash keeps re-aiming at the player.
				    bigDashFailsafe = 10;
				    stateTimer = 0.1f;
				    control.SetVelocity(Vector3.zero);
				    control.slowDownMultiplier = 0.95f;
				    dashVector = (PlayerGlobal.instance.transform.position - transform.position).normalized;
				    currentTargetPos = PlayerGlobal.instance.transform.position;
				    break;
			    case AIState.PrepAttack:
			    // LastStand1 shares the move to the room centre with PrepAttack.
			    case AIState.LastStand1:
				    control.slowDownMultiplier = 0.85f;
				    control.SetVelocity(Vector3.zero);
				    currentTargetPos = roomCenter.position;
				    pathfinder.MoveToPoint(currentTargetPos, 2);
				    stateTimer = 1.5f;
				    break;
			    case AIState.Attack:
				    // Physics is handed over to Update's positioning; rootTimer 1 delays the first
				    // root by one second.
				    rootList.Clear();
				    SoundEngine.Event("PlantBurrowerRise", gameObject);
				    control.enabled = false;
				    body.useGravity = false;
				    rootTimer = 1;
				    attackRootCount = 0;
				    break;
			    case AIState.LastStand2:
				    rootList.Clear();
				    SoundEngine.Event("PlantVineDig", gameObject);
				    rootTimer = 1;
				    attackRootCount = 0;
				    break;
			    case AIState.SwordSlam:
				    vines.StartSlams();
				    stateTimer = 6f;
				    break;
		    }
	    }

	    return result;
    }

    private void updateState()
    {
	    switch (GetState())
	    {
		    case AIState.Idle:
			    if (CanSeePlayer(fov))
			    {
				    Engage();
			    }
			    break;
			case AIState.PrepDash:
				updatePrepDash();
				break;
		    case AIState.Dash:
			    updateDash();
			    break;
		    case AIState.PrepAttack:
			    updatePrepAttack();
			    break;
		    case AIState.LastStand1:
			    updateLastStand1();
			    break;
		    case AIState.LastStand2:
			    updateLastStand2();
			    break;
		    case AIState.Attack:
			    updateRootAttack();
			    break;
		    case AIState.SwordSlam:
			    updateSlamming();
			    if (stateTimer <= 0)
			    {
				    SetState(AIState.PrepDash);
			    }
			    break;
		}
    }

    private void updatePrepDash()
    {
		if (rotationSpeed < slamRotationSpeed*20)
	    {
		    // Spin may reach 20 times slamRotationSpeed here, gaining 20 times the slam
		    // acceleration.
		    rotationSpeed += slamRotationAccel * Time.fixedDeltaTime*20;
	    }
	    // An empty pathfinder destination means the edge point was reached.
	    if (!pathfinder.HasDestination())
	    {
		    SetState(AIState.Dash);
	    }
    }

    private void updateDash()
    {
	    if (rotationSpeed < slamRotationSpeed*20)
	    {
		    rotationSpeed += slamRotationAccel * Time.fixedDeltaTime*20;
	    }
	    bigDashFailsafe -= Time.fixedDeltaTime;
	    if (bigDashFailsafe <= 0)
	    {
		    SetState(AIState.PrepAttack);
	    }
	    if (stateTimer > 0)
	    {
		    dashVector = (PlayerGlobal.instance.transform.position - transform.position).normalized;
	    }

	    // Velocity is added every step rather than set, so the charge keeps speeding up: 0.9 per
	    // step below half health, otherwise 0.7.
	    if (lessThanHalfHP)
	    {
		    body.velocity += dashVector * 0.9f;
	    }
	    else
	    {
		    body.velocity += dashVector * 0.7f;
	    }
	    control.SetVelocity(body.velocity);
    }

    private void updatePrepAttack()
    {
	    if (!pathfinder.HasDestination())
	    {
		    Debug.Log("body.velocity: " + body.velocity + " mag: " + body.velocity.magnitude);
		    // Vertical velocity is dropped, then horizontal speed shrinks 10% per step until below
		    // 0.1; only then do the vines root.
		    tempVel = body.velocity;
		    tempVel.y = 0;
		    body.velocity = tempVel;
		    if (body.velocity.magnitude > 0.1f)
		    {
			    body.velocity = body.velocity * 0.9f;
		    }
		    else
		    {
			    rotationSpeed *= 0.9f;
			    vines.StartRooting();
			    if (vines.IsFullyRooted())
			    {
				    // New bushes appear only when the list is empty, which destroyBushes ensures
				    // on each PrepDash.
				    if (bushList.Count <= 0)
				    {
					    spawnBushes();
				    }
				    SetState(AIState.Attack);
			    }
		    }
	    }
    }

    private void updateLastStand1()
    {
	    if (!pathfinder.HasDestination())
	    {
		    if (body.velocity.magnitude > 0.1f)
		    {
			    body.velocity = body.velocity * 0.9f;
		    }
		    else
		    {
			    rotationSpeed *= 0.9f;
			    vines.StartRooting();
			    if (vines.IsFullyRooted())
			    {
				    SetState(AIState.LastStand2);
			    }
		    }
	    }
    }
	private void updateLastStand2()
	{
		rootTimer -= Time.fixedDeltaTime;
		if (rootTimer <= 0)
		{
			spawnRootFinalStand();
			rootTimer = 1;
		}

		if (stateTimer <= 0)
		{
			randomHeadFlop();
		}

		// The head's target orbits 0.1 degrees about Y each step, and the head eases toward it.
		headPos = Quaternion.Euler(0, 0.1f, 0) * headPos;
		head.localPosition = Vector3.Lerp(head.localPosition, headPos, Time.fixedDeltaTime * 4);
	}

	private void randomHeadFlop()
	{
		stateTimer = 4;
		// Picks a random flat direction, falling back to right for a zero vector; the head target
		// sits 7 out and 2 up.
		Vector3 r = new Vector3(Random.Range(-1, 1f), 0, Random.Range(-1, 1f));
		if (r.magnitude <= 0)
		{
			r = Vector3.right;
		}
		headPos = r.normalized *7 + Vector3.up*2;
	}
    private void spawnRootFinalStand()
    {
	    rootList.RemoveAll(root => root == null);
	    // Dead roots are pruned first; the ≤4 test allows at most five live roots.
	    if (rootList.Count <= 4)
	    {
		    var r = Instantiate(rootPrefab, PlayerGlobal.instance.transform.position, Quaternion.identity);
		    currentRootAttack = r.GetComponent<RootAttack>();
		    rootList.Add(currentRootAttack);
		    currentRootAttack.maxSpeed = 40f;
		    currentRootAttack.acceleration = 0.2f;
	    }
    }

    private void updateRootAttack()
    {
	    if (vines.AllInjured())
	    {
		    SoundEngine.Event("PlantFinalLegHit", gameObject);
		    vines.HealVines();
		    // Roots are destroyed but the list is kept; entering Attack or LastStand2 clears it.
		    for (int i = 0; i < rootList.Count; i++)
		    {
			    if (rootList[i] != null)
			    {
				    Destroy(rootList[i].gameObject);
			    }
		    }

		    SetState(AIState.SwordSlam);
	    }
	    else
	    {
		    rootTimer -= Time.fixedDeltaTime;
		    if (rootTimer <= 0)
		    {
			    spawnRootChaser();
			    rootTimer = 1;
		    }
	    }
    }

    private void updateSlamming()
    {
	    // The slam spin stops growing at 1x slamRotationSpeed, well below the dash cap.
	    if (rotationSpeed < slamRotationSpeed)
	    {
		    rotationSpeed += slamRotationAccel * Time.fixedDeltaTime;
	    }
    }

    private void OnCollisionEnter(Collision collision)
    {	
	    if (GetState() == AIState.Dash)
	    {
		    Debug.Log("CollisionPoint: " + collision.contacts[0].point.y + " this Y: " + transform.position.y);
		    // Only the first contact counts, and only when it lies more than 0.5 above the boss
		    // origin.
		    if (collision.contacts[0].point.y > transform.position.y+0.5f)
		    {	
			    Debug.Log("Collision 1");
			    // Tests whether the collider's layer bit is set in the solidLayers mask.
			    if (1 << collision.collider.gameObject.layer == (Globals.instance.solidLayers & 1 << collision.collider.gameObject.layer))
			    {
				    Debug.Log("Collision 2");

				    hitWall(collision.contacts[0].normal);
			    }
			    else if (collision.collider.CompareTag("Player"))
			    {
				    var d = collision.collider.GetComponent<Damageable>();
				    if (d)
				    {
					    d.ReceiveDamage(1, 5, transform.position, collision.contacts[0].point);
				    }
			    }
		    }
	    }
    }

    public Transform[] trackers;
    private int attackRootCount;
    private RootAttack currentRootAttack;

    private void spawnRootChaser()
    {
	    // Trackers are used in turn, wrapping to the first.
	    if (rootIndex >= trackers.Length)
	    {
		    rootIndex = 0;
	    }
	    var r = Instantiate(rootPrefab, trackers[rootIndex].position, Quaternion.identity);
	    currentRootAttack = r.GetComponent<RootAttack>();
	    rootList.Add(currentRootAttack);
	    currentRootAttack.SetTracking(trackers[rootIndex]);
	    rootIndex++;
    }

    private Vector3 currentTargetPos;
    private Vector3 dashVector;
    private float rootTimer;
    private int rootIndex;
	private int hitWallCount;

	private void hitWall(Vector3 collisionNormal)
	{
		ScreenShake.ShakeVector(dashVector, 20, 12);
		SoundEngine.Event("PlantHitWall", gameObject);

		// Below half health, wall hits at counts 0 to 3 re-aim for 0.5 s, four bounces in all; the
		// fifth ends the dash.
		if (lessThanHalfHP && hitWallCount <= 3)
		{
			hitWallCount++;
			stateTimer = 0.5f;
			dashVector = (PlayerGlobal.instance.transform.position - transform.position).normalized;
			currentTargetPos = PlayerGlobal.instance.transform.position;
		}
		else
		{
			hitWallCount = 0;
			SetState(AIState.PrepAttack);
		}
	}

	private Vector3 getRoomEdgePosition()
	{
		// Returns the point roomRadius from the centre on the side away from the player, at centre
		// height; a player 10 east gives 25 west.
		var p = roomCenter.position - PlayerGlobal.instance.transform.position;
		p = (p.normalized * roomRadius)+ roomCenter.position;
		p.y = roomCenter.position.y;
		return p;
	}

    private Vector3 tempVel;
    private Vector3 headPos;
    public Transform head;

    private void spawnBushes()
    {
	    SoundEngine.Event("PlantBushRowAppear1", gameObject);
	    Vector3 p = new Vector3(7f, 0, 0);
	    float delay = 0;
	    bool playSound = false;
	    // Three rings: radius 7 every 18° (20 bushes, no delay), radius 9 every 10° (36, 0.5 s)
	    // and radius 11 every 10° (36, 1 s).
	    for (float i = 0; i < 360; i += 18f)
	    {
		    var bush = Instantiate(bushPrefab, transform.position + (Quaternion.Euler(0, i, 0) * p), Quaternion.identity)
			    .GetComponent<GrowBush>();
		    if (bush)
		    {
			    bush.delay = delay;
		    }

		    // Only the first bush of each ring carries a sound.
		    if (!playSound)
		    {
			    bush.PlaySound("PlantBushRowAppear1", gameObject);
			    playSound = true;
		    }
		    bushList.Add(bush);
	    }
	    playSound = false;
	    delay = 0.5f;
	    p = new Vector3(9f, 0, 0);
	    for (float i = 0; i < 360; i += 10f)
	    {
		    var bush = Instantiate(bushPrefab, transform.position + (Quaternion.Euler(0, i, 0) * p), Quaternion.identity)
			    .GetComponent<GrowBush>();
		    if (bush)
		    {
			    bush.delay = delay;
		    }

		    if (!playSound)
		    {
			    bush.PlaySound("PlantBushRowAppear2", gameObject);
			    playSound = true;
		    }
		    bushList.Add(bush);
	    }
	    
	    playSound = false;
	    delay = 1;
	    p = new Vector3(11f, 0, 0);
	    for (float i = 0; i < 360; i += 10f)
	    {
		    var bush = Instantiate(bushPrefab, transform.position + (Quaternion.Euler(0, i, 0) * p), Quaternion.identity)
			    .GetComponent<GrowBush>();
		    if (bush)
		    {
			    bush.delay = delay;
		    }

		    if (!playSound)
		    {
			    bush.PlaySound("PlantBushRowAppear3", gameObject);
			    playSound = true;
		    }
		    bushList.Add(bush);
	    }
    }

    private void destroyBushes()
    {
	    for (int i = 0; i < bushList.Count; i++)
	    {
		    // Each bush explodes and removes itself two seconds later.
		    bushList[i].DestroySelf();
	    }
	    bushList.Clear();
    }

    public void OnDeath()
    {
	    SoundEngine.Event("PlantKill1", gameObject);
		// Death starts LastStand1 instead of destroying the boss; FinalHit does the destroying.
		SetState(AIState.LastStand1);
    }

    public override void FinalHit()
    {
	    Debug.Log("FINAL HIT KILL");
	    SoundEngine.Event("PlantKill2", gameObject);
	    Destroy(gameObject);
    }
}
