// World objects: hit, they break, fall, move or regrow as their classes say, and unlock their keys.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds its object in code, hits it through ReceiveDamage or lets time pass with
/// EngineLoop, and checks transforms, colliders, keys and save data.
/// </summary>
public class WorldObjectTests : GameTest {
	/// <summary>
	/// Passes the damage and poise, a zero vector, the target's own position and the damage type,
	/// and returns ReceiveDamage's answer on whether the hit was taken.
	/// </summary>
	static bool Hit(Damageable d, float dmg = 1f, Damageable.DamageType type = Damageable.DamageType.Standard, float poise = 1f) {
		return d.ReceiveDamage(dmg, poise, Vector3.zero, d.transform.position, type);
	}

	/// <summary>
	/// Built inactive so the key, log and curve are set before activation. With maxHealth 2, two
	/// hits fell the tree, and the key has saveGameOnChange set before the first test checks for
	/// the save file.
	/// </summary>
	static ChopTree MakeTree(string keyId) {
		GameObject g = new GameObject("Tree");
		g.SetActive(false);
		g.transform.position = new Vector3(10f, 0f, 0f);
		BaseKey key = g.AddComponent<BaseKey>();
		key.uniqueId = keyId;
		key.saveGameOnChange = true;
		ChopTree tree = g.AddComponent<ChopTree>();
		tree.maxHealth = 2f;
		tree.key = key;
		tree.fallLog = new GameObject("Log").transform;
		tree.fallLog.SetParent(g.transform, false);
		tree.fallCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		tree.endPos = new Vector3(0f, 0.5f, 4f);
		g.SetActive(true);
		return tree;
	}

	[Fact]
	public void ChoppedTreeFallsUnlocksItsKeyAndStaysFallen() {
		ChopTree tree = MakeTree("tree_bridge");
		EngineLoop.Step(2);
		Assert.True(Hit(tree));
		// The first hit leaves the tree standing but tips the log to 4° about x.
		Assert.Equal(4f, tree.fallLog.localRotation.eulerAngles.x, 2);
		EngineLoop.RunFor(1.2f);
		Assert.True(tree.IsAlive());
		Assert.True(Hit(tree));
		Assert.False(tree.IsAlive());
		EngineLoop.RunFor(0.5f);
		// The fall takes time: the key is still locked 0.5 s after the second hit, open by 1.1 s,
		// and the log is then at endPos.
		Assert.False(tree.key.IsUnlocked());
		EngineLoop.RunFor(0.6f);
		Assert.True(tree.key.IsUnlocked());
		Assert.Equal(new Vector3(0f, 0.5f, 4f), tree.fallLog.localPosition);
		// Once the key unlocks, the save file is expected under persistentDataPath.
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "SAVEDATA/Save_.sav")));
	}

	[Fact]
	public void ATreeWhoseKeyIsOpenLiesFallenAndAHitLeavesItDown() {
		// The key is saved as unlocked before the tree exists, so the tree starts dead with its
		// log already at endPos and 90° about x.
		GameSave.GetSaveData().SetKeyState("tree_bridge", true);
		ChopTree tree = MakeTree("tree_bridge");
		EngineLoop.Step(2);
		Assert.False(tree.IsAlive());
		Assert.Equal(new Vector3(0f, 0.5f, 4f), tree.fallLog.localPosition);
		Assert.Equal(90f, tree.fallLog.localRotation.eulerAngles.x, 1);
		Hit(tree);
		EngineLoop.RunFor(1.2f);
		// Hitting a fallen tree neither stands it up nor tips it again.
		Assert.Equal(90f, tree.fallLog.localRotation.eulerAngles.x, 1);
	}

	[Fact]
	public void BreakablesBreakOnlyAsTheirClassesSay() {
		// A bush is cut by any hit, once.
		GameObject b = new GameObject("Bush");
		b.SetActive(false);
		b.AddComponent<SphereCollider>();
		Bush bush = b.AddComponent<Bush>();
		// The base renderer is the bush's own and starts disabled; the cut turns it on.
		bush.plantBase = b.AddComponent<MeshRenderer>();
		bush.plantBase.enabled = false;
		bush.plantTop = new GameObject("Top").AddComponent<MeshRenderer>();
		bush.plantTop.transform.SetParent(b.transform);
		GameObject leaves = new GameObject("Leaves");
		leaves.transform.SetParent(b.transform);
		ParticleSystem burst = leaves.AddComponent<ParticleSystem>();
		// Its burst is hidden until the cut shows it.
		leaves.SetActive(false);
		b.SetActive(true);

		// A cobweb burns only by fire, unlocks its key and is gone after its burn.
		GameObject w = new GameObject("Cobweb");
		w.SetActive(false);
		w.AddComponent<BoxCollider>();
		w.AddComponent<MeshRenderer>();
		BaseKey webKey = w.AddComponent<BaseKey>();
		webKey.uniqueId = "web_burnt";
		Cobweb web = w.AddComponent<Cobweb>();
		web.burnCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		w.SetActive(true);
		// Both objects are activated, and two steps let their setup run before any hit.
		EngineLoop.Step(2);

		Assert.True(Hit(bush));
		Assert.False(bush.IsAlive());
		Assert.True(bush.plantBase.enabled);
		Assert.False(bush.plantTop.gameObject.activeSelf);
		Assert.True(leaves.activeSelf);
		Assert.True(burst.isPlaying);
		Assert.False(bush.enabled);
		// After the cut, the Bush component and its collider are both turned off.
		Assert.False(b.GetComponent<SphereCollider>().enabled);

		Hit(web);
		Hit(web, 1f, Damageable.DamageType.Arrow);
		EngineLoop.Step(2);
		// Standard and arrow hits leave the key locked.
		Assert.False(webKey.IsUnlocked());
		Hit(web, 1f, Damageable.DamageType.Fire);
		// A fire hit unlocks it at once, without waiting a step.
		Assert.True(webKey.IsUnlocked());
		EngineLoop.RunFor(0.5f);
		Assert.False(w.GetComponent<Collider>().enabled);
		EngineLoop.RunFor(5f);
		// Unity treats a destroyed object as false, so this checks that the web is gone within 5.5
		// s.
		Assert.False(w);
	}

	[Fact]
	public void CrateShowsOneMeshPerHitItTakesAndBreaksOnTheLast() {
		GameObject c = new GameObject("Crate");
		c.SetActive(false);
		DamageableCrate crate = c.AddComponent<DamageableCrate>();
		crate.mesh = new Renderer[] { new GameObject("Whole").AddComponent<MeshRenderer>(), new GameObject("Cracked").AddComponent<MeshRenderer>() };
		foreach (Renderer r in crate.mesh) r.sharedMaterial = new Material((Shader)null);
		c.SetActive(true);
		EngineLoop.Step(2);

		// At the start only the first mesh, the whole crate, is shown.
		Assert.False(crate.mesh[1].enabled);
		Assert.True(Hit(crate));
		Assert.False(crate.mesh[0].enabled);
		Assert.True(crate.mesh[1].enabled);
		// A hit inside its invulnerable window is refused and leaves the cracked mesh shown.
		Assert.False(Hit(crate));
		Assert.True(crate.mesh[1].enabled);
		EngineLoop.RunFor(1f);
		// Once the 1 s window is over, the last hit breaks the crate and hides the cracked mesh,
		// yet Hit returns false.
		Assert.False(Hit(crate));
		Assert.False(crate.mesh[1].enabled);
		Assert.False(crate.IsAlive());
		// A light hit, which even a broken crate takes, finds no stage left to show.
		Assert.False(Hit(crate, 0.5f));
	}

	[Fact]
	public void SmashCubeBreaksOnlyToAStrongExplosion() {
		GameObject g = new GameObject("SmashCube");
		g.SetActive(false);
		g.AddComponent<BoxCollider>();
		g.AddComponent<MeshRenderer>();
		BaseKey key = g.AddComponent<BaseKey>();
		key.uniqueId = "cube_smashed";
		SmashCube cube = g.AddComponent<SmashCube>();
		cube.key = key;
		cube.solidSecret = new GameObject("Wall");
		GameObject debris = null;
		Rigidbody piece = null;
		// Only the last debris object and its Rigidbody stay in the locals, and the later velocity
		// and scale checks read that one.
		MeshRenderer[] pieceMesh = new MeshRenderer[2];
		for (int i = 0; i < 2; i++) {
			debris = new GameObject("Debris" + i);
			debris.transform.SetParent(g.transform);
			piece = debris.AddComponent<Rigidbody>();
			piece.isKinematic = true;
			pieceMesh[i] = debris.AddComponent<MeshRenderer>();
		}
		g.SetActive(true);
		EngineLoop.Step(2);

		Hit(cube, 5f, Damageable.DamageType.Standard, 5f);
		// A standard hit with poise 5 and an explosion with poise 1 both leave the cube whole.
		Hit(cube, 5f, Damageable.DamageType.Explosion, 1f);
		Assert.True(key.IsLocked());
		Assert.True(cube.solidSecret.activeSelf);
		// An explosion with poise 2 smashes it. The key opens, the secret wall hides, the collider
		// and mesh turn off, and the debris is freed with an upward velocity above 1.
		Hit(cube, 5f, Damageable.DamageType.Explosion, 2f);
		Assert.True(key.IsUnlocked());
		Assert.False(cube.solidSecret.activeSelf);
		Assert.False(g.GetComponent<BoxCollider>().enabled);
		Assert.False(piece.isKinematic);
		Assert.True(piece.velocity.y > 1f);
		Assert.True(pieceMesh[0].enabled && pieceMesh[1].enabled);
		Assert.False(g.GetComponent<MeshRenderer>().enabled);
		EngineLoop.RunFor(1f);
		// A second later the last debris piece has shrunk to half scale.
		Assert.Equal(0.5f, debris.transform.localScale.x, 3);

		// The smashed cube is gone when its scene loads again.
		GameObject again = Object.Instantiate(g);
		EngineLoop.Step(2);
		Assert.False(again);
	}

	[Fact]
	public void FallingPlatformDropsUnderThePlayerAndComesBack() {
		GameObject g = new GameObject("FallingPlatform");
		g.SetActive(false);
		g.transform.position = new Vector3(0f, -0.5f, 30f);
		// The platform's top is at y 0, since the box is 1 high and centred at −0.5, and the
		// player is then placed there.
		g.AddComponent<BoxCollider>().size = new Vector3(4f, 1f, 4f);
		Rigidbody body = g.AddComponent<Rigidbody>();
		body.isKinematic = true;
		new GameObject("Mesh").AddComponent<MeshRenderer>().transform.SetParent(g.transform);
		g.AddComponent<ParticleSystem>();
		g.AddComponent<TemporaryParticles>();
		FallingPlatform platform = g.AddComponent<FallingPlatform>();
		platform.shakeDelay = 0.2f;
		platform.shakeTime = 0.5f;
		platform.shakePower = 0.1f;
		platform.respawnTime = 1f;
		platform.maxFallDistance = 5f;
		platform.respawnMaterial = new Material((Shader)null);
		g.SetActive(true);
		EngineLoop.Step(2);

		player.transform.position = new Vector3(0f, 0f, 30f);
		EngineLoop.Step(3);
		Assert.True(body.isKinematic);
		// Past shakeDelay 0.2 + shakeTime 0.5 = 0.7 s, the platform is no longer kinematic and
		// drops.
		EngineLoop.RunFor(0.8f);
		Assert.False(body.isKinematic);
		EngineLoop.RunFor(1.2f);
		// 1.2 s later, past its 1 s respawnTime, it is kinematic again at its start position, with
		// the child mesh using respawnMaterial.
		Assert.True(body.isKinematic);
		Assert.Equal(new Vector3(0f, -0.5f, 30f), g.transform.position);
		Assert.Same(platform.respawnMaterial, g.GetComponentInChildren<MeshRenderer>().sharedMaterial);
	}

	[Fact]
	public void BellSwingsAndTurnsDayToNightUnlessTheScreenFades() {
		GameObject g = new GameObject("Bell");
		g.SetActive(false);
		g.transform.position = new Vector3(5f, 2f, 0f);
		Rigidbody body = g.AddComponent<Rigidbody>();
		Bell bell = g.AddComponent<Bell>();
		bell.hitPower = 3f;
		g.SetActive(true);
		EngineLoop.Step(2);
		bool night = LightNight.nightTime;

		// A hit with hitPower 3 flips day and night, sets the bell spinning at more than 2.9 and
		// starts a fade-in.
		Assert.True(bell.ReceiveDamage(1f, 1f, new Vector3(0f, 2f, 0f), g.transform.position));
		Assert.NotEqual(night, LightNight.nightTime);
		Assert.True(body.angularVelocity.magnitude > 2.9f);
		Assert.True(ScreenFade.instance.IsFadingIn());
		// A second hit during that fade does not flip the time back.
		bell.ReceiveDamage(1f, 1f, new Vector3(0f, 2f, 0f), g.transform.position);
		Assert.NotEqual(night, LightNight.nightTime);
		EngineLoop.RunFor(1f);
		// A second later the swing has almost stopped.
		Assert.True(body.angularVelocity.magnitude < 0.1f);
		// LightNight.nightTime is static, so it is set back to day for the tests that follow.
		LightNight.nightTime = false;
	}

	[Fact]
	public void MushroomPopsAndRegrowsUnhittableWhileSmall() {
		GameObject pop = new GameObject("Pop");
		pop.transform.SetParent(Boot.prefabs.transform);
		GameObject g = new GameObject("Mushroom");
		g.SetActive(false);
		Mushroom mushroom = g.AddComponent<Mushroom>();
		mushroom.popPrefab = pop;
		mushroom.timeBeforeRespawn = 2f;
		mushroom.respawnTime = 1f;
		mushroom.growCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		g.SetActive(true);
		EngineLoop.Step(2);

		// A hit takes the mushroom to zero scale at once, while it stays alive.
		Assert.True(Hit(mushroom));
		Assert.Equal(Vector3.zero, g.transform.localScale);
		Assert.True(mushroom.IsAlive());
		EngineLoop.RunFor(1f);
		// While shrunk it refuses hits, and it stays at zero until timeBeforeRespawn of 2 s has
		// passed.
		Assert.False(Hit(mushroom));
		Assert.Equal(Vector3.zero, g.transform.localScale);
		EngineLoop.RunFor(1.8f);
		// At 2.8 s the regrowth is 0.8 s into its 1 s respawnTime on a linear curve, so it is past
		// half scale and no longer invulnerable.
		Assert.True(g.transform.localScale.x > 0.5f);
		Assert.False(mushroom.IsInvul());
		EngineLoop.RunFor(0.6f);
		// By 3.4 s it is back to full size and takes a hit.
		Assert.Equal(1f, g.transform.localScale.x, 2);
		Assert.True(Hit(mushroom));
	}

	[Fact]
	public void VineLadderCarriesThePlayerOnlyOnceItsLockOpens() {
		BaseKey key = new GameObject("VineKey").AddComponent<BaseKey>();
		GameObject g = new GameObject("VineLadder");
		g.SetActive(false);
		g.transform.position = new Vector3(3f, 0f, 0f);
		Animator anim = g.AddComponent<Animator>();
		// The lock holds the single key, so the vine stays locked until that key opens.
		g.AddComponent<BaseLock>().key = new[] { key };
		GameObject bone = new GameObject("Bone");
		bone.transform.SetParent(g.transform, false);
		bone.transform.localPosition = new Vector3(0f, 4f, 0f);
		bone.AddComponent<CapsuleCollider>();
		VineLadder vine = g.AddComponent<VineLadder>();
		vine.moveBone = bone.transform;
		vine.offset = new Vector3(0f, 0f, -1f);
		g.SetActive(true);
		EngineLoop.Step(2);
		// While locked, both the animator bool and the current state report Locked.
		Assert.True(anim.GetBool("locked"));
		Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("Locked"));

		Vector3 origin = player.transform.position;
		vine.ReceiveDamage(1f, 1f, origin, g.transform.position, Damageable.DamageType.Whip);
		// A whip hit while locked neither triggers the climb nor pauses input.
		EngineLoop.Step(2);
		Assert.False(anim.GetBool("trigger"));
		Assert.False(PlayerGlobal.instance.InputPaused());

		key.Unlock();
		EngineLoop.Step(2);
		Assert.False(anim.GetBool("locked"));
		vine.ReceiveDamage(1f, 1f, origin, g.transform.position, Damageable.DamageType.Whip);
		Assert.True(anim.GetBool("trigger"));
		Assert.True(PlayerGlobal.instance.InputPaused());
		EngineLoop.Step(2);
		// After the unlock, a whip hit pauses input and puts the player at the bone plus the
		// offset: (3, 0, 0) + (0, 4, 0) + (0, 0, −1) = (3, 4, −1).
		Assert.Equal(new Vector3(3f, 4f, -1f), player.transform.position);

		// The climb's animation events hand the player back.
		vine.EndWhip();
		vine.EndAnimation();
		Assert.False(PlayerGlobal.instance.InputPaused());
		EngineLoop.Step(2);
		// Once both calls are made, the vine no longer holds the player at the bone.
		Assert.NotEqual(new Vector3(3f, 4f, -1f), player.transform.position);
	}

	[Fact]
	public void ElevatorClosesRidesDownAndIsCalledBackUp() {
		BaseKey enter = new GameObject("EnterPlate").AddComponent<BaseKey>();
		BaseKey callUp = new GameObject("CallUp").AddComponent<BaseKey>();
		GameObject g = new GameObject("Elevator");
		g.SetActive(false);
		g.transform.position = new Vector3(0f, 10f, 50f);
		BaseKey master = g.AddComponent<BaseKey>();
		master.uniqueId = "elevator_used";
		Elevator elevator = g.AddComponent<Elevator>();
		elevator.bottom = new GameObject("Bottom").transform;
		elevator.bottom.position = new Vector3(0f, 0f, 50f);
		elevator.door = new GameObject("Door").transform;
		elevator.door.SetParent(g.transform, false);
		elevator.doorCollider = new GameObject("DoorCollider");
		elevator.doorCollider.SetActive(false);
		elevator.doorDropCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		elevator.doorOpenCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		elevator.movementCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		elevator.timeToMove = 2f;
		elevator.enterKey = enter;
		elevator.callUpKey = callUp;
		g.SetActive(true);
		EngineLoop.Step(2);
		// With the elevator at the top, the call-up key starts unlocked.
		Assert.True(callUp.IsUnlocked());

		enter.Unlock();
		EngineLoop.Step(2);
		Assert.True(elevator.doorCollider.activeSelf);
		Assert.False(enter.gameObject.activeSelf);
		Assert.True(callUp.IsLocked());
		// Entering shuts the door collider, hides the plate, locks the call-up key and records
		// elevator_used in the save data.
		Assert.True(GameSave.GetSaveData().IsKeyUnlocked("elevator_used"));
		EngineLoop.RunFor(0.3f);
		// Within 0.3 s the door has dropped to local y −0.5.
		Assert.Equal(new Vector3(0f, -0.5f, 0f), elevator.door.localPosition);
		EngineLoop.RunFor(1f);
		// Partway through the 2 s ride the elevator is between 3 and 7, on its way from 10 to 0.
		Assert.InRange(g.transform.position.y, 3f, 7f);
		EngineLoop.RunFor(1.2f);
		Assert.Equal(new Vector3(0f, 0f, 50f), g.transform.position);
		Assert.False(elevator.doorCollider.activeSelf);
		EngineLoop.RunFor(0.6f);
		// At the bottom the door collider goes off and the door rises to local y 2.5.
		Assert.Equal(new Vector3(0f, 2.5f, 0f), elevator.door.localPosition);

		callUp.Unlock();
		EngineLoop.RunFor(2.6f);
		// Unlocking call-up brings the elevator back to y 10 within 2.6 s.
		Assert.Equal(new Vector3(0f, 10f, 50f), g.transform.position);
	}

	// A pot prefab whose smashed version holds a BrokenHealPot and its shards.
	static GameObject potPrefab(string keyId) {
		// The pot has 2 health. Its smashed version holds a healer that refers back to the full
		// pot, a 1 s dead time, 0.5 s recover and glue times, and three shards at x −1, 0 and 1.
		GameObject pot = new GameObject("Pot");
		pot.transform.SetParent(Boot.prefabs.transform);
		PotKey potKey = pot.AddComponent<PotKey>();
		potKey.keyId = keyId;
		potKey.maxHealth = 2f;
		GameObject smashed = new GameObject("PotSmashed");
		smashed.transform.SetParent(Boot.prefabs.transform);
		BrokenHealPot healer = smashed.AddComponent<BrokenHealPot>();
		healer.fullPotPrefab = pot;
		healer.tweenCurve = healer.glueCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		healer.deadTime = 1f;
		healer.recoverTime = healer.glueTime = 0.5f;
		for (int i = 0; i < 3; i++) {
			GameObject shard = new GameObject("Shard" + i);
			shard.transform.SetParent(smashed.transform);
			shard.transform.localPosition = new Vector3(i - 1, 0.5f, 0f);
			shard.AddComponent<Rigidbody>();
			shard.AddComponent<PotShard>();
		}
		potKey.smashedPrefab = smashed;
		return pot;
	}

	[Fact]
	public void SmashedPotLeavesShardsThatPutThemselvesTogetherAgain() {
		GameObject prefab = potPrefab("pots_hall");
		PotKey pot = Object.Instantiate(prefab, new Vector3(5f, 0f, 0f), Quaternion.identity).GetComponent<PotKey>();
		EngineLoop.Step(2);
		Assert.True(Hit(pot));
		Assert.True(pot.IsAlive());
		EngineLoop.Step(2);
		Assert.True(Hit(pot));
		// Single picks the spawned BrokenHealPot, not the one under Boot.prefabs.
		BrokenHealPot broken = Object.FindObjectsOfType<BrokenHealPot>().Single(p => p.transform.parent != Boot.prefabs.transform);
		// The broken pot keeps the pot's position as its start position, which is where the new
		// pot later stands.
		Assert.Equal(new Vector3(5f, 0f, 0f), broken.GetStartPos());
		// Every shard flies off with positive x and y velocity.
		Assert.All(broken.GetComponentsInChildren<Rigidbody>(), r => Assert.True(r.velocity.x > 0f && r.velocity.y > 0f));
		// The smash is counted against the pot's key id.
		Assert.Equal(1, PotKey.GetSmashCount("pots_hall"));
		EngineLoop.Step(2);
		Assert.False(pot);

		// After its dead time the shards fly back and glue; the pot stands again, briefly unhittable.
		EngineLoop.RunFor(1.6f);
		// At 1.6 s, past the 1 s dead time, the broken pot still exists and no pot stands yet.
		Assert.True(broken);
		Assert.Empty(Object.FindObjectsOfType<PotKey>().Where(p => p.transform.parent != Boot.prefabs.transform));
		EngineLoop.RunFor(0.5f);
		Assert.False(broken);
		// By 2.1 s the broken pot is gone, and a new PotKey stands at the same position with the
		// same key id and its smash count back at 0.
		PotKey again = Object.FindObjectsOfType<PotKey>().Single(p => p.transform.parent != Boot.prefabs.transform);
		Assert.Equal(new Vector3(5f, 0f, 0f), again.transform.position);
		Assert.Equal("pots_hall", again.keyId);
		Assert.Equal(0, PotKey.GetSmashCount("pots_hall"));
		Assert.False(Hit(again));
		EngineLoop.RunFor(0.6f);
		// The new pot refuses its first hit and takes one 0.6 s later.
		Assert.True(Hit(again));
	}

	[Fact]
	public void CutGrassLosesItsColliderAndThrowsItsClippings() {
		GameObject clippings = new GameObject("Clippings");
		clippings.transform.SetParent(Boot.prefabs.transform);
		// The clippings prefab holds one Rigidbody child named Blade.
		new GameObject("Blade").AddComponent<Rigidbody>().transform.SetParent(clippings.transform);
		GameObject g = new GameObject("Grass");
		g.transform.position = new Vector3(0f, 0f, 3f);
		g.AddComponent<BoxCollider>();
		MeshFilter filter = g.AddComponent<MeshFilter>();
		DamageableGrass grass = g.AddComponent<DamageableGrass>();
		grass.replaceMesh = new Mesh();
		grass.particles = clippings;
		EngineLoop.Step(2);

		// This ReceiveDamage overload takes only a vector and a position, and it reports the hit
		// as taken.
		Assert.True(grass.ReceiveDamage(Vector3.zero, g.transform.position));
		// Afterwards the filter holds that very replaceMesh instance.
		Assert.Same(grass.replaceMesh, filter.mesh);
		// Checking the parent's parent skips the prefab's own Blade and finds the spawned one.
		Rigidbody blade = Object.FindObjectsOfType<Rigidbody>().Single(r => r.name == "Blade" && r.transform.parent.parent != Boot.prefabs.transform);
		Assert.True(blade.velocity.z > 0f && blade.velocity.y > 0f);
		EngineLoop.Step(1);
		Assert.Null(g.GetComponent<Collider>());
		// One step later both the collider and DamageableGrass itself are removed.
		Assert.Null(g.GetComponent<DamageableGrass>());
	}

	/// <summary>
	/// The two platforms differ only in type, and each moves at speed 5 between stem heights of
	/// 0.25 and 1.
	/// </summary>
	static MushroomPlatform mushroomPlatform(bool type) {
		GameObject g = new GameObject("MushroomPlatform");
		g.SetActive(false);
		MushroomPlatform m = g.AddComponent<MushroomPlatform>();
		m.type = type;
		m.speed = 5f;
		m.minHeight = 0.25f;
		m.maxHeight = 1f;
		m.stem = new GameObject("Stem").transform;
		m.stem.SetParent(g.transform);
		m.platform = new GameObject("Cap").transform;
		m.platform.SetParent(g.transform);
		g.SetActive(true);
		return m;
	}

	[Fact]
	public void HitMushroomPlatformsSwapWhichKindStandsUp() {
		MushroomPlatform a = mushroomPlatform(false);
		MushroomPlatform b = mushroomPlatform(true);
		EngineLoop.RunFor(2f);
		// The test does not fix which kind stands up first, so it is found by stem scale.
		MushroomPlatform up = a.stem.localScale.y > 0.5f ? a : b;
		MushroomPlatform down = up == a ? b : a;
		Assert.Equal(1f, up.stem.localScale.y, 2);
		Assert.Equal(0.25f, down.stem.localScale.y, 2);
		// On a full stem the cap stands at local y 4.
		Assert.Equal(4f, up.platform.localPosition.y, 2);

		Assert.True(Hit(down));
		EngineLoop.RunFor(2f);
		Assert.Equal(0.25f, up.stem.localScale.y, 2);
		Assert.Equal(1f, down.stem.localScale.y, 2);
		// Hitting the lowered one swaps the two within 2 s.
		Assert.Equal(4f, down.platform.localPosition.y, 2);
	}
}
