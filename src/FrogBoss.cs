/*
 * Runs a boss enemy through the state machine it inherits from AI_Brain. Once startKey is
 * unlocked, or if there is none, it enters PrepJump. From there, animation events (the Anim_*
 * methods) launch hops toward the player between GameNode positions, slam the floor and break the
 * FrogTile underneath. FixedUpdate counts down stateTimer and catches drops below the floor to
 * play splashes, while Update moves the body along animation curves for the current state. Each
 * weakspot hit raises the hop limit, stuns with slowed game time, hides one weakspot mesh set and
 * arcs the boss under water. After the third hit it activates fattyContainer and destroys itself
 * instead of swimming again.
 */
using System;
using UnityEngine;
using Cinemachine;
using Pathfinding;
using UnityEngine.UI;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;


public class FrogBoss : AI_Brain {

	public GameObject fattyContainer;
	public float pogoRange;
	/// <summary>
	/// Number of hops in one sequence before "endpogo" fires. It starts at 2, and successive
	/// weakspot hits raise it to 3, 5, then 8.
	/// </summary>
	int maxPogoJumps = 2;
	public float maxPogoTime = 1.0f;
	public GameObject impactSlamPrefab;
	public AnimationCurve jumpCurve;
	public AnimationCurve smashCurve;
	public Transform maceSlamPoint;
	public FrogSeptre septre;
	public Transform floorCentre;
	public float floorSize;
	public TemporaryParticles dripParticles;
	public ParticleSystem[] splashParticles;
	public GameObject splashPrefab;
	
	/// <summary>
	/// Hops made in the current sequence. It is reset to 0 on PrepJump, Teleport and Swim, and set
	/// to -1 once the limit is passed, which marks the final landing.
	/// </summary>
	int pogoCount;
	Vector3 pogoStartPos;
	Vector3 pogoEndPos;
	Vector3 pogoDiff;
	Vector3 pogoAim;
	GameNode pogoEndNode;
	float pogoTimer;
	
	/// <summary>
	/// Spawn height; chooseNextNode searches for nodes at this level even while the boss is
	/// airborne.
	/// </summary>
	float startHeight;
	public BaseKey fightKey;
	public BaseKey startKey;
	FrogWeakspot weakspot;
	bool initialisedSound;
	public FrogMusic musicControl;
	bool started;
	/// <summary>
	/// Seconds left in Swim before the switch to Teleport, set to 2.4 on entering Swim.
	/// </summary>
	float tileTimer;
	bool didSplash;
	Vector3 nearSwimPoint;
	Vector3 velocity;
	/// <summary>
	/// Index (0 to 2) of the weakspot mesh and particle set currently in play, advanced by
	/// destroyVisualWeakspot.
	/// </summary>
	int weakSpotId;
	public SkinnedMeshRenderer[] weakSpot1;
	public SkinnedMeshRenderer[] weakSpot2;
	public SkinnedMeshRenderer[] weakSpot3;
	public GameObject weakspotBreakPrefab;
	public AnimationCurve timeSlowdown;
	public ParticleSystem[] particleWeak1;
	public ParticleSystem[] particleWeak2;
	public ParticleSystem[] particleWeak3;
	/// <summary>
	/// Unscaled seconds spent in Stunned, used to sample timeSlowdown and to time the mesh break
	/// (0.7) and the move to Scream (1.0).
	/// </summary>
	float slowTimer;
	/// <summary>
	/// Weakspot hits taken so far; when it reaches 3, the next submerge ends the fight.
	/// </summary>
	int phase;

	/// <summary>
	/// Caches the weakspot child and the starting height, and seeds the aim with +Z so rotation has
	/// a non-zero direction before the first hop.
	/// </summary>
	protected override void Start () {
		base.Start();
		weakspot = GetComponentInChildren<FrogWeakspot>();
		_propBlock = new MaterialPropertyBlock ();
		startHeight = transform.position.y;
		pogoDiff = new Vector3(0, 0, 1);
		pogoAim = pogoDiff;
		control.AbsorbCurrentAngle();
	}
	
	private void FixedUpdate(){
		// Nothing runs until startKey unlocks. A null startKey starts the fight on the first
		// physics step, and fightKey is unlocked once at that moment.
		if(!started){
			if(startKey==null||startKey.IsUnlocked()){
				started = true;
				SetState(AIState.PrepJump);
				if(fightKey){
					fightKey.Unlock();
				}
			}else{
				return;
			}
		}
		musicControl.PlayFromFrog();
		if(stateTimer>0){
			stateTimer-=Time.fixedDeltaTime;
		}
		// More than 2 units below the floor centre counts as in the water. didSplash lets
		// splashDown fire once per dive and re-arms when the boss comes back up.
		if(transform.position.y<floorCentre.position.y-2.0f){
			splashDown();
		}else{
			didSplash = false;
		}
		
		// Idle is the only state handled here: after the 2 seconds set in SetState, it begins a
		// new jump sequence.
		switch (GetState()) {
			case AIState.Idle:
				if(stateTimer<=0){
					SetState(AIState.PrepJump);
				}
			
			break;
		}				
		
	}
	
	private void Update () {
		AIState state = GetState();
		
		if(state==AIState.JumpSlam){
			// pogoTimer climbs from 0 to 1 over maxPogoTime seconds. With maxPogoTime at 1, a
			// frame at 0.5 puts the boss at pogoStartPos + pogoDiff * jumpCurve(0.5), so the curve
			// shapes the path between the two nodes.
			if(pogoTimer<1.0f){
				pogoTimer+=Time.deltaTime / maxPogoTime;
				transform.position = pogoStartPos + pogoDiff * jumpCurve.Evaluate(pogoTimer/maxPogoTime);
				pogoAim = pogoDiff;
				control.UpdateRotation (4f*Time.deltaTime, -pogoAim.normalized, 180);
			}
		}else if(state==AIState.TeleportOut){
			if(pogoTimer<1.0f){
				pogoTimer+=Time.deltaTime / maxPogoTime;
				Debug.Log("pogoStartPos: "+pogoStartPos+" pogoDiff: "+pogoDiff + " pogoTimer; "+pogoTimer + " maxPogoTime: "+maxPogoTime+" curve: "+smashCurve.Evaluate(pogoTimer/maxPogoTime));
				transform.position = pogoStartPos + pogoDiff * smashCurve.Evaluate(pogoTimer/maxPogoTime);
				// On the final smash (pogoCount -1 or 0), rotation follows the player instead of
				// the hop direction.
				if(pogoCount<=0){
					pogoAim = PlayerGlobal.instance.transform.position - transform.position;
				}else{
					pogoAim = pogoDiff;
				}
				control.UpdateRotation (0.04f, -pogoAim.normalized, 180);
			}
		}else if(state==AIState.TeleportIn){
		}else if(state==AIState.Teleport){
			pogoAim = PlayerGlobal.instance.transform.position - transform.position;
			control.UpdateRotation (0.04f, -pogoAim.normalized, 180);
		}else if(state==AIState.TeleportEnd){
		}else if(state==AIState.Scream){
			updateHitToSubmerge();
		}else if(state==AIState.Swim){
			// With the 2 s stateTimer and 2.4 s tileTimer set in SetState, startUnderwater runs
			// about 0.4 s before Teleport begins the smash.
			if(stateTimer<=0){
				startUnderwater();
			}
			if(tileTimer>0){
				tileTimer -= Time.deltaTime;
				if(tileTimer<=0){
					SetState(AIState.Teleport);
				}
			}
		}else if(state==AIState.Stunned){
			// The game time scale follows timeSlowdown while the game is not paused. slowTimer
			// advances on unscaled time, so the slowdown cannot stall its own clock.
			if(UIMenuPauseController.instance == null || !UIMenuPauseController.instance.IsPaused()){
				GameTools.SetGameTimeScale(timeSlowdown.Evaluate(slowTimer));
				slowTimer+=Time.unscaledDeltaTime/1.0f;
			}
			ScreenShake.StopShake();
			// popped stops the break from repeating on later frames; WeakspotHit clears it again.
			if(slowTimer>=0.7f && popped == false){
				destroyVisualWeakspot();
			}
			if(slowTimer>=1.0f){
				SetState(AIState.Scream);
			}
			// The stunned body keeps moving along the submerge arc through the slowdown and into
			// Scream.
			updateHitToSubmerge();
		}
	}

	public override bool SetState(AIState newState)
	{
		bool result = base.SetState(newState);
		// Restores normal time scale when oldState is Stunned, so the slowdown does not outlast
		// the stun.
		if(oldState==AIState.Stunned){
			GameTools.SetGameTimeScale(1);
		}
		if (result) {
			Debug.Log("State: "+oldState +" to: "+newState);
			if (newState == AIState.Idle) {
				stateTimer = 2f;
			}
			if(newState == AIState.PrepJump){
				pogoCount = 0;
				anim.SetTrigger("pogo");
			}
			if(newState == AIState.Teleport){
				pogoCount = 0;
				anim.SetTrigger("smash");
			}
			if(newState == AIState.Swim){
				stateTimer = 2f;
				tileTimer = 2.4f;
				pogoCount = 0;
			}
			if(newState == AIState.Stunned){
				showWeakSpotParticles();
			}
		}
		return result;
	}
	
	/// <summary>
	/// Casts upward from 5 units below the node position nearest the player (searched within 12
	/// units) to find the FrogTile above. It primes that tile to explode and parks the boss 20
	/// units under it, so the smash started by Teleport launches from there.
	/// </summary>
	private void startUnderwater(){
		if (Physics.Raycast(GameNode.GrabClosestPosition(PlayerGlobal.instance.transform.position, 12.0f)-Vector3.up*5, Vector3.up, out RaycastHit hit))
        {
        	FrogTile tile = hit.collider.GetComponent<FrogTile>();
        	
        	if(tile){
        		Debug.Log("HIT A TILE");
        		tile.PrepForExplode(1);
        		transform.position = tile.transform.position - Vector3.up*20;
        	}
        }
        dripParticles.Emit(4);
        stateTimer=0.9f;
	}
	
	/// <summary>
	/// Places the splash 1 unit above the water kill plane when one exists, with a random yaw and
	/// ±10% scale, and makes its particles collide with that plane.
	/// </summary>
	private void splashDown(){
		if(!didSplash){
			if(splashPrefab){
				Vector3 pos = transform.position;
				if(WaterArea.waterKillPlane!=null){
					pos.y = WaterArea.waterKillPlane.transform.position.y+1.0f;
				}
				GameObject newPart = GameObject.Instantiate(splashPrefab, pos+transform.forward, Quaternion.Euler(0,UnityEngine.Random.Range(0f,360f), 0));
			newPart.transform.localScale*= UnityEngine.Random.Range(0.9f, 1.1f)*1;
			ParticleSystem g = newPart.GetComponent<ParticleSystem>();
			if(g&&WaterArea.waterKillPlane!=null){
			    ParticleSystem.CollisionModule col = g.collision;
                col.SetPlane(0,WaterArea.waterKillPlane.transform);
			}
			}
			SoundEngine.Event("SwampKingSubmerge", this.gameObject);
			Debug.Log("SPLASH DOWN");

			didSplash = true;
		}
	}
	
	/// <summary>
	/// Looks pogoRange units from the boss toward the player along the dominant axis only and takes
	/// a node within 5 units of that spot. If none is found, it falls back to the closest node
	/// within 24 units. pogoEndNode may still be null, and the callers then hop in place.
	/// </summary>
	private void chooseNextNode(bool start){
		Vector3 pos = transform.position;
		pos.y = startHeight;
		Vector3 interest = PlayerGlobal.instance.transform.position-pos;
        interest = cardinalLock(interest);
        
        pogoEndNode = GameNode.GrabNode(pos+interest*pogoRange, 5.0f, false);
        
        if(pogoEndNode==null){
        	Debug.Log("Panic, get nearby node");
        	pogoEndNode = GameNode.GrabClosestNode(pos, 24.0f);
        }
	}
	
	/// <summary>
	/// Flattens to the XZ plane and keeps only the larger axis, so (3, 1, -5) becomes (0, 0, -1);
	/// ties keep Z.
	/// </summary>
	private Vector3 cardinalLock(Vector3 input){
        input.y = 0;
        float x = Mathf.Abs(input.x);
        float z = Mathf.Abs(input.z);
        if(x>z){
            input.z = 0;
        }else{
            input.x=0;
        }
        return input.normalized;
    }
	
	private void updateSwimming(){
		
	}
	
	/// <summary>
	/// Hits are ignored mid-hop. Otherwise the current weakspot meshes switch to the pink glow
	/// material, a break effect spawns behind and above the boss, and slowTimer restarts for the
	/// stun.
	/// </summary>
	public void WeakspotHit(){
		if(GetState()==AIState.JumpSlam){
			return;
		}
		Debug.Log(" FROG HIT");
		anim.SetTrigger("hit");
		popped = false;
		SoundEngine.Event("SwampKingWeakSpotHit", this.gameObject);
		if(weakSpotId==0){
			for (int i = 0; i < weakSpot1.Length; i++) {
				weakSpot1[i].material = Globals.instance.glowMaterial;
				weakSpot1[i].material.SetColor("_Color", Globals.instance.pink);
			}
		}else if(weakSpotId==1){
			for (int i = 0; i < weakSpot2.Length; i++) {
				weakSpot2[i].material = Globals.instance.glowMaterial;
				weakSpot2[i].material.SetColor("_Color", Globals.instance.pink);
			}
		}else if(weakSpotId==2){
			for (int i = 0; i < weakSpot3.Length; i++) {
				weakSpot3[i].material = Globals.instance.glowMaterial;
				weakSpot3[i].material.SetColor("_Color", Globals.instance.pink);
			}
		}
		GameTools.Wait(0.1f);
		GameObject.Instantiate(weakspotBreakPrefab, transform.position-transform.forward*2 + Vector3.up*4.0f, Quaternion.LookRotation(-transform.forward));
		slowTimer = 0;
		// Uses phase before the increment: the first hit allows 3 hops per sequence, the second 5,
		// the third 8.
		if(phase==0){
			maxPogoJumps = 3;
		}else if(phase==1){
			maxPogoJumps = 5;
		}else{
			maxPogoJumps = 8;
		}
		phase +=1;
		if(phase>=3){
			SoundEngine.SetState("SwampKingPhase", "LastHit", false);
		}
		// Must come before SetState(Stunned), because Stunned and Scream start tweening toward
		// submergePos on the next frame.
		getSubmergePosition();
		SetState(AIState.Stunned);
	}

	private MaterialPropertyBlock _propBlock;
	float shine;
	float value;
	bool popped;
	/// <summary>
	/// Writes _ShineOffset to each mesh set with staggered offsets (+0.2, +0.4, +0), clamped to 1,
	/// through a shared property block. shine runs from 0 to 3 in 2.4 seconds, then wraps.
	/// </summary>
	private void shineWeakspot(){
		value = shine + 0.2f;
        if(value>1){
            value = 1;
        }
        for (int i = 0; i < weakSpot1.Length; i++) {
			weakSpot1[i].GetPropertyBlock (_propBlock);
			_propBlock.SetFloat ("_ShineOffset", value);
			weakSpot1[i].SetPropertyBlock (_propBlock);
		}
		value = shine + 0.4f;
        if(value>1){
            value = 1;
        }
        for (int i = 0; i < weakSpot2.Length; i++) {
			weakSpot2[i].GetPropertyBlock (_propBlock);
			_propBlock.SetFloat ("_ShineOffset", value);
			weakSpot2[i].SetPropertyBlock (_propBlock);
		}
		value = shine;
        if(value>1){
            value = 1;
        }
        for (int i = 0; i < weakSpot3.Length; i++) {
			weakSpot3[i].GetPropertyBlock (_propBlock);
			_propBlock.SetFloat ("_ShineOffset", value);
			weakSpot3[i].SetPropertyBlock (_propBlock);
		}
		float cycleTime = 0.8f;
		shine+=Time.deltaTime/cycleTime;
		if(shine>=3){
			shine = 0;
		}
	}
	
	/// <summary>
	/// Hides the current mesh set and advances weakSpotId, so the next stun plays the next set's
	/// particles.
	/// </summary>
	private void destroyVisualWeakspot(){
		SoundEngine.Event("SwampKingLaceSnap", this.gameObject);
		popped = true;
		if(weakSpotId==0){
			for (int i = 0; i < weakSpot1.Length; i++) {
				weakSpot1[i].enabled = false;
			}
		}else if(weakSpotId==1){
			for (int i = 0; i < weakSpot2.Length; i++) {
				weakSpot2[i].enabled = false;
			}
		}else if(weakSpotId==2){
			for (int i = 0; i < weakSpot3.Length; i++) {
				weakSpot3[i].enabled = false;
			}
		}
		weakSpotId+=1;
	}
	
	private void showWeakSpotParticles(){
		if(weakSpotId==0){
			for (int i = 0; i < particleWeak1.Length; i++) {
				particleWeak1[i].Play();
			}
		}else if(weakSpotId==1){
			for (int i = 0; i < particleWeak2.Length; i++) {
				particleWeak2[i].Play();
			}
		}else if(weakSpotId==2){
			for (int i = 0; i < particleWeak3.Length; i++) {
				particleWeak3[i].Play();
			}
		}
	}

	private Vector3 submergePos;
	private Vector3 submergeStartPos;
	public AnimationCurve stunnedJumpCurve;
	public AnimationCurve stunnedDistanceCurve;
	private float submergeTween;
	/// <summary>
	/// Steps forward from the boss every 2.5 units up to 300, casting down 20 units with triggers
	/// included. It takes the first hit on the Water layer plus 5 units forward; if there is no
	/// such hit, it uses a point 10 units ahead. The result is then clamped to the arena square and
	/// set below the floor.
	/// </summary>
	private void getSubmergePosition(){
		submergeTween = 0;
		Debug.Log("Try get submerge pos: ");
		Vector3 BestPoint = transform.position+transform.forward*10;
		RaycastHit hit;
		int waterMask = LayerMask.NameToLayer("Water");
		for (float i = 0; i < 300; i+=2.5f) {
			Vector3 point = transform.position+Vector3.up+transform.forward*i;
			if(Physics.Raycast(point, Vector3.down, out hit, 20.0f, ~0, QueryTriggerInteraction.Collide)){
				if(hit.collider.gameObject.layer == waterMask){
					Debug.Log("SUBMERGE POINT: "+hit.point);
					BestPoint = hit.point+transform.forward*5;
					break;
				}
			}
			
		}
		submergeStartPos = transform.position;
		submergePos = clipSubPos(BestPoint, floorCentre.position, floorSize*0.5f);
	}
	
	/// <summary>
	/// Clamps X and Z to within squareSize of origin and fixes the height at 25 below origin. For
	/// example, with origin at zero and squareSize 20, (35, 4, -8) becomes (20, -25, -8).
	/// </summary>
	private Vector3 clipSubPos(Vector3 inPos, Vector3 origin, float squareSize){
		inPos -= origin;
		if(inPos.x> squareSize){
			inPos.x = squareSize;
		}
		
		if(inPos.x<-squareSize){
			inPos.x = -squareSize;
		}
		
		if(inPos.z>squareSize){
			inPos.z = squareSize;
		}
		
		if(inPos.z<-squareSize){
			inPos.z = -squareSize;
		}
		
		inPos.y = -25f;
		
		return origin+inPos;
	}
	
	/// <summary>
	/// One-second tween: horizontal progress follows stunnedDistanceCurve, plus a lift of
	/// stunnedJumpCurve times 15 units. At the end, phase 3 hands over to fattyContainer and
	/// destroys the boss; otherwise Swim starts.
	/// </summary>
	private void updateHitToSubmerge(){
		if(submergeTween<1.0f){
			submergeTween+=Time.deltaTime;
			Vector3 diff = submergePos - submergeStartPos;
			Vector3 upness = new Vector3(0, stunnedJumpCurve.Evaluate(submergeTween)*15f,0);
			transform.position = submergeStartPos+diff*stunnedDistanceCurve.Evaluate(submergeTween) + upness;
			if(submergeTween>=1.0f){
				if(phase>=3){
		            fattyContainer.SetActive(true);
					Destroy(this.gameObject);
				}else{
					SetState(AIState.Swim);
				}
			}
		}
	}
	
	/// <summary>
	/// Records a hop from the current position to the chosen node, or in place if there is none,
	/// and counts it. With the limit at 2, the counts go 1, 2, then 3, which passes the limit, sets
	/// -1 and fires "endpogo", so the third hop is the last.
	/// </summary>
	private void startPogo(){
		pogoTimer = 0;
		pogoStartPos = transform.position;
		chooseNextNode(pogoCount<=0);
		if(pogoEndNode){
			pogoEndPos = pogoEndNode.GetPosition();
		}else{
			pogoEndPos = pogoStartPos;
		}
		pogoDiff = pogoEndPos-pogoStartPos;
		pogoCount+=1;
		Debug.Log("POGO: "+pogoCount);
		if(pogoCount>maxPogoJumps){
			pogoCount = -1;
			anim.SetTrigger("endpogo");
		}
	}
	
	/// <summary>
	/// Same hop setup as startPogo, for the smash sequence entered through TeleportOut.
	/// </summary>
	private void startPogoSmash(){
		pogoTimer = 0;
		pogoStartPos = transform.position;
		chooseNextNode(false);
		if(pogoEndNode){
			pogoEndPos = pogoEndNode.GetPosition();
		}else{
			pogoEndPos = pogoStartPos;
		}
		pogoDiff = pogoEndPos-pogoStartPos;
		pogoCount+=1;
		if(pogoCount>maxPogoJumps){
			pogoCount = -1;
			anim.SetTrigger("endpogo");
		}
	}

	bool musicCalled=false;
	/// <summary>
	/// Skipped while Stunned, so a queued jump cannot pull the boss out of the stun. The Corpses
	/// layer and the 10-second invulnerability cover the airborne phase; Anim_PogoSlam or
	/// Anim_MaceSlam undoes them.
	/// </summary>
	public void Anim_StartPogo(float f){
		if(GetState()==AIState.Stunned){
			Debug.Log("POGO WHILE STUNNED EDGE CASE");
			return;
		}
		gameObject.layer = LayerMask.NameToLayer("Corpses");
		weakspot.SetInvul(10.0f);
		SoundEngine.Event("SwampKingJump", this.gameObject);
		maxPogoTime = 1f;
		startPogo();
		SetState(AIState.JumpSlam);
	}
	
	public void Anim_StartSmash(float f){
		Debug.Log("POGO SMASH");
		gameObject.layer = LayerMask.NameToLayer("Corpses");
		maxPogoTime = 1f;
		startPogoSmash();
		SetState(AIState.TeleportOut);
	}
	
	public void Anim_PrepJump(){
		SoundEngine.Event("SwampKingPrepJump", this.gameObject);
	}

	/// <summary>
	/// Landing event: restores the Enemy layer and weakspot, shakes the screen, and plays the
	/// last-bounce sound when pogoCount is 0 or -1.
	/// </summary>
	public void Anim_PogoSlam(){
		gameObject.layer = LayerMask.NameToLayer("Enemy");
		weakspot.SetInvul(0);
		ScreenShake.ShakeXY(5, 20f, 12, 0, null);
		if(impactSlamPrefab){
			GameObject.Instantiate(impactSlamPrefab, transform.position, Quaternion.Euler(-90,0,0));
		}
		if(pogoCount<=0){
			SoundEngine.Event("SwampKingLastBounce", this.gameObject);
		}else{
			SoundEngine.Event("SwampKingPogoBounce", this.gameObject);
		}
		destroyTile();
	}
	
	/// <summary>
	/// Casts straight down from 1 unit above the boss and deals 1 explosion damage only if the
	/// first collider hit has a FrogTile.
	/// </summary>
	private void destroyTile(){
		if (Physics.Raycast(transform.position+Vector3.up, Vector3.down, out RaycastHit hit))
        {
        	FrogTile tile = hit.collider.GetComponent<FrogTile>();
        	
        	if(tile){
        		Debug.Log("HIT A TILE");
        		tile.ReceiveDamage(1f,1,tile.transform.position, tile.transform.position, Damageable.DamageType.Explosion);
        	}
        }
	}
	
	/// <summary>
	/// Ends a sequence. The septre takes 1 damage, and Idle's 2-second timer in FixedUpdate then
	/// starts the next PrepJump.
	/// </summary>
	public void Anim_MaceSlam(){
		gameObject.layer = LayerMask.NameToLayer("Enemy");
		weakspot.SetInvul(0);
		ScreenShake.ShakeXY(8, 40f, 16, 0, null);
		if(impactSlamPrefab){
			GameObject.Instantiate(impactSlamPrefab, maceSlamPoint.position, Quaternion.Euler(-90,0,0));
		}
		if(septre){
			septre.ReceiveDamage(1, 1, transform.position, transform.position, Damageable.DamageType.Standard);
		}
		SetState(AIState.Idle);
		SoundEngine.Event("SwampKingScepterSlam", this.gameObject);
	}
	
	public void Anim_PogoDrop(){
		SoundEngine.Event("SwampKingDrop", this.gameObject);
	}
	
	/// <summary>
	/// Wwise music callback. Only the first call acts: if its cue is named "Jump", the FatSpawner
	/// on fattyContainer spawns.
	/// </summary>
	private void MusicCallback(object in_cookie, AkCallbackType in_type, object in_callbackInfo)
    {
        if(musicCalled==false){
            musicCalled = true;
        Debug.Log("MUSIC CUE CALLED!");
            if((in_callbackInfo as AkMusicSyncCallbackInfo).userCueName=="Jump"){
                FatSpawner frogies = fattyContainer.GetComponent<FatSpawner>();
                if(frogies){
                    frogies.MusicTriggerFrogSpawn();
                }else{
                    Debug.Log("FAT FUCKUP");
                }
            }
        }
    }
}
