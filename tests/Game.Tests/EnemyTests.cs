// Enemies.
using UnityEngine;
using Xunit;

/// <summary>
/// These tests build enemies from components at runtime and drive them with real frames plus
/// hand-sent animation events. They then check brain state, health, the sound engine's battle state
/// and what is left behind on death.
/// </summary>
public class EnemyTests : GameTest {
	// A grunt as its prefab holds it: body, sensors, pathfinder, brain, health and a soul drop.
	internal static AI_Grunt Grunt(Vector3 pos, Transform parent = null) {
		GameObject soul = new GameObject("Soul");
		soul.transform.SetParent(Boot.prefabs.transform);
		soul.AddComponent<DropSoul>().movementTween = AnimationCurve.Linear(0, 0, 1, 1);
		GameObject e = new GameObject("Grunt");
		// The object stays inactive until every component and field is set. Their Awake and
		// OnEnable then run on the finished grunt when it is activated at the end.
		e.SetActive(false);
		e.transform.SetParent(parent);
		e.layer = LayerMask.NameToLayer("Enemy");
		e.transform.position = pos;
		e.AddComponent<Rigidbody>();
		// The capsule is lifted one unit so its base sits at the object's pivot.
		e.AddComponent<CapsuleCollider>().center = Vector3.up;
		e.AddComponent<GroundSensor>();
		CharacterMovementControl move = e.AddComponent<CharacterMovementControl>();
		move.maxSpeed = 6; move.acceleration = 2;
		e.AddComponent<AI_Pathfinder>();
		e.AddComponent<AI_Hunter>();
		e.AddComponent<CombatEngager>();
		// The knock-back velocity scale runs from 1 down to 0 over the curve.
		e.AddComponent<CharacterKnockBack>().externalVelocityCurve = AnimationCurve.Linear(0, 1, 1, 0);
		// The grunt has three health points, which the combat test below takes as 1 and then 2.
		e.AddComponent<DamageableCharacter>().maxHealth = 3;
		e.AddComponent<EnemyDrop>().soulDropPrefab = soul;
		GameObject model = new GameObject("Model");
		model.transform.SetParent(e.transform, false);
		model.AddComponent<Animator>();
		model.AddComponent<AI_Animation>();
		model.AddComponent<AILookAtIK>();
		GameObject hitbox = new GameObject("Hitbox");
		hitbox.transform.SetParent(e.transform, false);
		// The weapon hitbox sits one unit up and two units in front of the grunt; hitRadius below
		// is set to 1.5.
		hitbox.transform.localPosition = new Vector3(0, 1, 2);
		AI_Grunt grunt = e.AddComponent<AI_Grunt>();
		grunt.weaponHitbox = hitbox.transform;
		grunt.visionDistance = 15;
		grunt.eyeLine = Vector3.up * 1.5f;
		// The jump attack range and the running-attack chance are both zero, so neither is taken
		// while the tests drive the plain attack by hand.
		grunt.jumpAttackRange = 0;
		grunt.hitRadius = 1.5f;
		grunt.chanceToDoRunningAttack = 0;
		e.SetActive(true);
		return grunt;
	}

	// Stands in for the grunt's attack animation: wind-up, then its events.
	static void playAttack(AI_Grunt g) {
		// The events are sent to the model, the child that carries AI_Animation. StartAttack and
		// DoDamage arrive in the same frame, and EndAttack comes a quarter second later.
		GameObject model = g.GetComponentInChildren<AI_Animation>().gameObject;
		EngineLoop.RunFor(0.5f);
		model.SendMessage("StartAttack");
		model.SendMessage("DoDamage");
		EngineLoop.RunFor(0.25f);
		model.SendMessage("EndAttack");
	}

	[Fact]
	public void GruntWakesChasesHurtsDiesAndDropsASoul() {
		AI_Grunt g = Grunt(new Vector3(0, 0, -12));
		Damageable playerHealth = player.GetComponent<Damageable>();
		int souls = Inventory.instance.GetItemCount("currency");
		// The loop allows up to 80 steps of 0.1 s, eight seconds in all, for the grunt 12 units
		// away to see, chase and reach Attack. It stops on the first step that shows Attack.
		for (int i = 0; i < 80 && g.GetState() != AI_Brain.AIState.Attack; i++) EngineLoop.RunFor(0.1f);
		Assert.Equal(AI_Brain.AIState.Attack, g.GetState());
		Assert.True(g.IsInCombat());
		// While the grunt is in combat, the sound engine's BattleState reads Battle, and it goes
		// back to NoBattle after the death below.
		Assert.Equal("Battle", AkSoundEngine.states["BattleState"]);
		Assert.True(Vector3.Distance(g.transform.position, player.transform.position) < 4);
		playAttack(g);
		// The one played attack costs the player a single point, leaving 2.
		Assert.Equal(2, playerHealth.GetCurrentHealth());

		Damageable enemyHealth = g.GetComponent<Damageable>();
		// The hit comes from the player's position and lands at the grunt's; 1 of 3 leaves 2.
		enemyHealth.ReceiveDamage(1, 0, player.transform.position, g.transform.position);
		Assert.Equal(2, enemyHealth.GetCurrentHealth());
		// The two hits are 0.3 s apart. The second hit of 2 takes the last two points, the brain
		// goes to Dead and the grunt leaves combat.
		EngineLoop.RunFor(0.3f);
		enemyHealth.ReceiveDamage(2, 0, player.transform.position, g.transform.position);
		Assert.Equal(AI_Brain.AIState.Dead, g.GetState());
		Assert.False(g.IsInCombat());
		Assert.Equal("NoBattle", AkSoundEngine.states["BattleState"]);

		EngineLoop.RunFor(1);
		// After a second, the soul drop spawned through EnemyDrop is looked up by type.
		DropSoul soul = UnityEngine.Object.FindObjectsOfType<DropSoul>()[0];
		Assert.NotNull(soul);
		// Two units to the side is close enough for the soul to reach the player within two
		// seconds, add one currency and be destroyed. The null check uses Unity's destroyed-object
		// equality.
		player.transform.position = soul.transform.position + Vector3.right * 2;
		EngineLoop.RunFor(2);
		Assert.Equal(souls + 1, Inventory.instance.GetItemCount("currency"));
		Assert.True(soul == null);
	}

	[Fact]
	public void PoiseBreakStaggersTheGruntUntilItRecovers() {
		AI_Grunt g = Grunt(new Vector3(0, 0, -12));
		// The grunt is switched off again so PoiseControl gets its fields before it starts.
		g.gameObject.SetActive(false);
		PoiseControl poise = g.gameObject.AddComponent<PoiseControl>();
		// With one poise point, a hit carrying poise damage 1 breaks it; maxInvulTime is 1 s.
		poise.maxPoise = 1;
		poise.maxInvulTime = 1;
		g.gameObject.SetActive(true);
		EngineLoop.RunFor(1);
		Damageable health = g.GetComponent<Damageable>();
		health.ReceiveDamage(1, 1, player.transform.position, g.transform.position);
		// The break puts the brain in Interrupt and sets the Animator's hit bool.
		Assert.Equal(AI_Brain.AIState.Interrupt, g.GetState());
		Assert.True(g.GetComponentInChildren<Animator>().GetBool("hit"));
		EngineLoop.RunFor(1);
		// It is still interrupted after 1 s. By 2 s it has left Interrupt, cleared hit and is
		// still in combat.
		Assert.Equal(AI_Brain.AIState.Interrupt, g.GetState());
		EngineLoop.RunFor(1);
		Assert.NotEqual(AI_Brain.AIState.Interrupt, g.GetState());
		Assert.False(g.GetComponentInChildren<Animator>().GetBool("hit"));
		Assert.True(g.IsInCombat());
	}

	[Fact]
	public void EnemyBulletHurtsThePlayerOnce() {
		GameObject prefab = new GameObject("Bullet");
		prefab.transform.SetParent(Boot.prefabs.transform);
		prefab.AddComponent<Rigidbody>();
		// The collider's radius of 0.3 is separate from the Bullet's own radius of 1.
		prefab.AddComponent<SphereCollider>().radius = 0.3f;
		Bullet b = prefab.AddComponent<Bullet>();
		b.shootSpeed = 20;
		b.radius = 1;
		// The copy is spawned six units down z and one up, then fired along +z; at 20 units per
		// second it reaches the player within the first second.
		Bullet shot = Object.Instantiate(prefab, new Vector3(0, 1, -6), Quaternion.identity).GetComponent<Bullet>();
		EngineLoop.Step();
		shot.Shoot(Vector3.forward);
		EngineLoop.RunFor(1);
		Assert.Equal(2, player.GetComponent<Damageable>().GetCurrentHealth());
		// The bullet is gone after its hit, and two more seconds bring no second loss.
		Assert.True(shot == null);
		EngineLoop.RunFor(2);
		Assert.Equal(2, player.GetComponent<Damageable>().GetCurrentHealth());
	}

	[Fact]
	public void EnemiesSleepOutOfCameraRangeAndSenseThePlayer() {
		AI_Grunt g = Grunt(new Vector3(0, 0, -40));
		g.gameObject.SetActive(false);
		RangedActivationCheck range = g.gameObject.AddComponent<RangedActivationCheck>();
		// A range of 20 leaves the grunt 40 units out disabled and the sensor idle until the
		// player comes close.
		range.range = 20;
		// Only the scripts in scriptList are switched on and off, here the grunt brain alone.
		range.scriptList = new MonoBehaviour[] { g };
		GameObject sensorObj = new GameObject("Sensor");
		sensorObj.AddComponent<BoxCollider>().isTrigger = true;
		// The sensor is a trigger box scaled to 4 on each axis, centred on the grunt's spot.
		sensorObj.transform.localScale = new Vector3(4, 4, 4);
		sensorObj.transform.position = new Vector3(0, 0, -40);
		PlayerSensor sensor = sensorObj.AddComponent<PlayerSensor>();
		g.gameObject.SetActive(true);
		EngineLoop.Step(2);
		Assert.False(g.enabled);
		Assert.False(sensor.active);
		player.transform.position = new Vector3(0, 0, -40);
		// The player and the camera are both moved onto the grunt; after two frames the grunt is
		// enabled and the sensor is active.
		CameraMovementControl.instance.SetPosition(player.transform.position);
		EngineLoop.Step(2);
		Assert.True(g.enabled);
		Assert.True(sensor.active);
		// Leaving the box turns the sensor off within two frames; the grunt is not checked at that
		// point.
		player.transform.position = Vector3.zero;
		EngineLoop.Step(2);
		Assert.False(sensor.active);
	}

	[Fact]
	public void EnemyDropsItsItemOnDeath() {
		GameObject seedPrefab = new GameObject("SeedDrop");
		seedPrefab.transform.SetParent(Boot.prefabs.transform);
		seedPrefab.AddComponent<SeedProbe>();
		// The seed item's prefab is replaced by a bare object carrying SeedProbe, so the spawned
		// drop can be counted by type.
		ItemDatabase.instance.GetItem("seed").prefab = seedPrefab;
		AI_Grunt g = Grunt(new Vector3(0, 0, -12));
		EnemyDrop drop = g.GetComponent<EnemyDrop>();
		// With percentChance 1 on the one entry, the kill leaves exactly one seed drop.
		drop.drops = new[] { new EnemyDrop.ItemDrop { itemId = "seed", percentChance = 1 } };
		EngineLoop.Step(2);
		g.GetComponent<Damageable>().ReceiveDamage(99, 0, player.transform.position, g.transform.position);
		Assert.Single(Object.FindObjectsOfType<SeedProbe>());
	}

	/// <summary>
	/// This component has no code and serves only to find the spawned seed drop.
	/// </summary>
	class SeedProbe : MonoBehaviour { }

	[Fact]
	public void KilledGruntLeavesARagdollAndADrownedOneSinksAway() {
		GameObject rag = new GameObject("GruntRagdoll");
		rag.transform.SetParent(Boot.prefabs.transform);
		rag.AddComponent<Rigidbody>();
		rag.AddComponent<RagdollControl>();
		// The ragdoll prefab carries its own DamageableCharacter.
		rag.AddComponent<DamageableCharacter>().maxHealth = 3;
		AI_Grunt g = Grunt(new Vector3(0, 0, -12));
		DamageableCharacter health = g.GetComponent<DamageableCharacter>();
		health.ragDollPrefab = rag;
		EngineLoop.Step(2);
		// A hit of 5 against 3 health kills the grunt. One step later it is destroyed and a
		// ragdoll stands in its place.
		health.ReceiveDamage(5, 0, player.transform.position, g.transform.position);
		EngineLoop.Step();
		Assert.True(g == null);
		RagdollControl corpse = Object.FindObjectsOfType<RagdollControl>()[0];
		Assert.Equal(LayerMask.NameToLayer("Corpses"), corpse.gameObject.layer); // the copy took the killing hit

		AI_Grunt d = Grunt(new Vector3(0, 0, -12));
		EngineLoop.Step(2);
		Damageable drowning = d.GetComponent<Damageable>();
		// A Drown hit of 1 leaves 2 health but disables the brain at once. The grunt sinks below y
		// = -1 within two seconds and is destroyed within seven more.
		drowning.ReceiveDamage(1, 0, d.transform.position, d.transform.position, Damageable.DamageType.Drown);
		Assert.Equal(2, drowning.GetCurrentHealth());
		Assert.False(d.enabled);
		EngineLoop.RunFor(2);
		Assert.True(d.transform.position.y < -1);
		EngineLoop.RunFor(7);
		Assert.True(d == null);
	}

	[Fact]
	public void AMageKilledByABlastRightAfterAHitDiesAndFadesAway() {
		// The mage gets no drop, knock-back or hunter component and has 2 health, so the two hits
		// below kill it.
		GameObject e = new GameObject("Mage");
		e.SetActive(false);
		e.layer = LayerMask.NameToLayer("Enemy");
		e.transform.position = new Vector3(0, 0, -8);
		e.AddComponent<Rigidbody>();
		e.AddComponent<CapsuleCollider>().center = Vector3.up;
		e.AddComponent<GroundSensor>();
		e.AddComponent<CharacterMovementControl>();
		e.AddComponent<AI_Pathfinder>();
		e.AddComponent<CombatEngager>();
		e.AddComponent<DamageableCharacter>().maxHealth = 2;
		GameObject model = new GameObject("Model");
		model.transform.SetParent(e.transform, false);
		model.AddComponent<Animator>();
		model.AddComponent<AILookAtIK>();
		AI_MageBrain mage = e.AddComponent<AI_MageBrain>();
		mage.shootBone = model.transform;
		e.SetActive(true);
		EngineLoop.Step(2);

		// A bomb arrow's own hit, then its blast in the same step.
		Damageable health = mage.GetComponent<Damageable>();
		health.ReceiveDamage(1, 0, player.transform.position, mage.transform.position);
		// Being in Interrupt does not stop the blast's 1 in the same step from taking the last
		// point. Within 1.5 s the dead mage is destroyed.
		Assert.Equal(AI_Brain.AIState.Interrupt, mage.GetState());
		health.ReceiveDamage(1, 0, player.transform.position, mage.transform.position, Damageable.DamageType.Explosion);
		Assert.False(health.IsAlive());
		Assert.Equal(AI_Brain.AIState.Dead, mage.GetState());
		EngineLoop.RunFor(1.5f);
		Assert.True(mage == null);
	}

	// A sword hit from its back, the side its shield does not cover, takes the knight's health.
	[Fact]
	public void AGrimaceKnightHitFromBehindLosesHealth() {
		GameObject e = new GameObject("GrimaceKnight");
		e.SetActive(false);
		e.layer = LayerMask.NameToLayer("Enemy");
		e.transform.position = new Vector3(0, 0, -30);
		e.AddComponent<Rigidbody>();
		e.AddComponent<CapsuleCollider>().center = Vector3.up;
		// The BoxCollider is added disabled, which leaves the capsule as the body's collider. The
		// Animator and AILookAtIK sit on the root itself.
		e.AddComponent<BoxCollider>().enabled = false;
		e.AddComponent<GroundSensor>();
		e.AddComponent<CharacterMovementControl>();
		e.AddComponent<AI_Pathfinder>();
		e.AddComponent<Animator>();
		e.AddComponent<AILookAtIK>();
		DamageableGrimaceKnight health = e.AddComponent<DamageableGrimaceKnight>();
		health.maxHealth = 10;
		e.AddComponent<AI_GrimaceKnight>();
		e.SetActive(true);
		EngineLoop.Step(3);

		float before = health.GetCurrentHealth();
		// The source point is two units behind the knight along its forward direction, and the hit
		// point is one unit up at its centre. All 2 points land.
		health.ReceiveDamage(2, 0, e.transform.position - e.transform.forward * 2, e.transform.position + Vector3.up);
		Assert.Equal(before - 2, health.GetCurrentHealth());
	}
}
