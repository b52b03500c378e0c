// Damage, healing, death and respawn.
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class DamageTests : GameTest {
	/// <summary>
	/// The player's damage component is looked up again on every use.
	/// </summary>
	DamageablePlayer hp => player.GetComponent<DamageablePlayer>();

	/// <summary>
	/// Deals one point of the given type to the player, coming from one unit to its right, and
	/// returns whether the hit landed.
	/// </summary>
	bool hitPlayer(Damageable.DamageType type = Damageable.DamageType.Standard) {
		return hp.ReceiveDamage(1, 0, player.transform.position + Vector3.right, player.transform.position, type);
	}

	// An enemy as a scene holds it: a body and health, with an optional poise meter.
	static DamageableCharacter enemy(float health, float maxPoise = 0) {
		GameObject e = new GameObject("Enemy");
		e.SetActive(false);
		e.AddComponent<Rigidbody>();
		if (maxPoise > 0) {
			PoiseControl poise = e.AddComponent<PoiseControl>();
			poise.maxPoise = maxPoise;
			poise.recoveryDelayTime = 1;
			poise.maxInvulTime = 2;
		}
		DamageableCharacter d = e.AddComponent<DamageableCharacter>();
		d.maxHealth = health;
		e.SetActive(true);
		EngineLoop.Step();
		return d;
	}

	[Fact]
	public void HitsKillThePlayerWhoRespawnsAtTheSaveSpawnPoint() {
		new GameObject("World").AddComponent<EnvironmentMeshControl>();
		DeathText death = new GameObject("DeathText").AddComponent<DeathText>();
		death.textObj = new GameObject("Text");
		death.textObj.SetActive(false);
		death.delayDeathTime = 1;
		death.textTime = 1;
		GameSave.GetSaveData().SetSpawnPoint("Forest", "door_a");
		EngineLoop.Step();
		// The player starts with 3 health.
		Assert.Equal(3, hp.GetCurrentHealth());

		Assert.True(hitPlayer());
		Assert.Equal(2, hp.GetCurrentHealth());
		hitPlayer();
		// 3 → 2 from the first hit, the blocked hit, then 2 → 1 and 1 → 0 with 1.2 s gaps between
		// them.
		Assert.Equal(2, hp.GetCurrentHealth()); // stun invulnerability
		EngineLoop.RunFor(1.2f);
		hitPlayer();
		EngineLoop.RunFor(1.2f);
		hitPlayer();
		Assert.False(PlayerGlobal.instance.IsAlive());

		// The death text appears after its delay, and the reload into the save's spawn scene
		// follows.
		EngineLoop.RunFor(1.5f);
		Assert.True(death.textObj.activeSelf);
		EngineLoop.RunFor(2.5f);
		Assert.Equal("Forest", SceneManager.GetActiveScene().name);
		Assert.Equal("door_a", LevelSpawn.currentSpawnID);

		// The scene's spawn point wakes as the engine loads it; the scene's own player stands there, alive and whole.
		GameObject door = new GameObject("door_a");
		door.SetActive(false);
		door.transform.position = new Vector3(30f, 0f, -20f);
		door.AddComponent<ForceSpawnPoint>().spawnID = "door_a";
		door.SetActive(true);
		EngineLoop.Step(2);
		Assert.True(hp.IsAlive());
		Assert.Equal(3, hp.GetCurrentHealth());
		// After death the player's layer is Player again.
		Assert.Equal(LayerMask.NameToLayer("Player"), player.layer);
		Assert.True(Vector3.Distance(new Vector3(30f, 0f, -20f), player.transform.position) < 0.01f);
		Input.SetKey(KeyCode.D, true);
		EngineLoop.RunFor(1f);
		// Holding D for a second moves the player 1 to 3 units along x from x = 30 while it stays
		// on the ground at y = 0.
		Assert.InRange(player.transform.position.x, 31f, 33f);
		Assert.Equal(0f, player.transform.position.y, 1);
	}

	/// <summary>
	/// Builds a UI button with a highlighter under the given parent, keeping it inactive until its
	/// highlighter is set.
	/// </summary>
	static UIButton button(string name, Transform parent) {
		GameObject g = new GameObject(name);
		g.SetActive(false);
		g.transform.SetParent(parent);
		UIButton b = g.AddComponent<UIButton>();
		b.highlighter = new GameObject("Highlight");
		g.SetActive(true);
		return b;
	}

	[Fact]
	public void ARetrySceneAsksThenReloadsAtItsRetryPoint() {
		SceneManager.LoadScene("BossArena");
		EngineLoop.Step(2);
		new GameObject("World").AddComponent<EnvironmentMeshControl>();
		// This prompter makes a death in this scene ask to retry here instead of returning to the
		// save's spawn point.
		new GameObject("Prompter").AddComponent<RespawnPrompter>().retrySpawnID = "arena_entrance";
		DeathText death = new GameObject("DeathText").AddComponent<DeathText>();
		death.textObj = new GameObject("Text");
		death.delayDeathTime = 0.5f;
		death.textTime = 0.5f;
		GameObject promptObj = new GameObject("RetryPrompt");
		promptObj.SetActive(false);
		UIPrompt prompt = promptObj.AddComponent<UIPrompt>();
		prompt.buttonYes = button("Yes", promptObj.transform);
		prompt.buttonNo = button("No", promptObj.transform);
		prompt.basicMaster = death.gameObject;
		death.retryPrompt = prompt;
		// The save's spawn point names another scene, so staying in BossArena shows that the retry
		// point wins.
		GameSave.GetSaveData().SetSpawnPoint("Village", "well");
		AI_Grunt grunt = EnemyTests.Grunt(new Vector3(0, 0, -30));
		EngineLoop.Step(2);

		hp.ReceiveDamage(5, 0, Vector3.right, Vector3.zero, Damageable.DamageType.Drown);
		hp.ReceiveDamage(5, 0, Vector3.right, Vector3.zero, Damageable.DamageType.Drown);
		hp.ReceiveDamage(5, 0, Vector3.right, Vector3.zero, Damageable.DamageType.Drown);
		Assert.False(hp.IsAlive());
		EngineLoop.RunFor(3);
		Assert.True(promptObj.activeSelf);
		// While the prompt is up, all AI brains are paused and the grunt is disabled.
		Assert.True(AI_Brain.brainsPaused);
		Assert.False(grunt.enabled);
		Assert.Equal("BossArena", SceneManager.GetActiveScene().name);

		// Pressing E answers the prompt, and the arena is reloaded at its retry point.
		Input.SetKey(KeyCode.E, true);
		EngineLoop.Step(2);
		Input.SetKey(KeyCode.E, false);
		EngineLoop.RunFor(1.5f);
		Assert.False(AI_Brain.brainsPaused);
		Assert.True(grunt == null); // the scene was loaded again
		Assert.Equal("BossArena", SceneManager.GetActiveScene().name);
		Assert.Equal("arena_entrance", LevelSpawn.currentSpawnID);
	}

	[Fact]
	public void DrownAndHoleFollowTheirOwnRules() {
		// Right after a respawn only drowning and holes get through.
		PlayerGlobal.instance.SetJustRespawned();
		// A standard hit just after a respawn is refused and costs nothing.
		Assert.False(hitPlayer());
		Assert.Equal(3, hp.GetCurrentHealth());
		EngineLoop.RunFor(2.5f);
		hitPlayer();
		Assert.Equal(2, hp.GetCurrentHealth());
		// A hole right after a hit costs nothing.
		EngineLoop.RunFor(1.5f);
		hitPlayer(Damageable.DamageType.Hole);
		Assert.Equal(2, hp.GetCurrentHealth());
		// Later a hole costs a point, and a drown right after it another, through the hole's invulnerability.
		EngineLoop.RunFor(2.5f);
		hitPlayer(Damageable.DamageType.Hole);
		Assert.Equal(1, hp.GetCurrentHealth());
		// The hole leaves the player invulnerable, yet the drown that follows still takes the last
		// point: 1 → 0.
		Assert.True(hp.IsInvul());
		hitPlayer(Damageable.DamageType.Drown);
		Assert.Equal(0, hp.GetCurrentHealth());
	}

	[Fact]
	public void GodModeHoldsThroughHits() {
		// God mode is toggled through the console. The hits below come 1.5 s apart so that none
		// falls into the previous hit's window.
		GameConsole.EnterText("ToggleGodMode()");
		EngineLoop.Step(2);
		for (int i = 0; i < 5; i++) {
			hitPlayer();
			EngineLoop.RunFor(1.5f);
		}
		Assert.Equal(3, hp.GetCurrentHealth());
		GameConsole.EnterText("ToggleGodMode()");
		EngineLoop.RunFor(1.5f);
		// With god mode off again, a single hit costs a point: 3 → 2.
		hitPlayer();
		Assert.Equal(2, hp.GetCurrentHealth());
	}

	[Fact]
	public void EnemyHitsRespectInvulnerabilityAndDamageTypes() {
		DamageableCharacter d = enemy(10);
		// Standard hits open a 0.5 s invulnerable window, and fire damage is ignored entirely.
		d.maxInvulTime = 0.5f;
		d.ignoreDamage = new[] { Damageable.DamageType.Fire };
		Assert.True(d.ReceiveDamage(2, 0, Vector3.zero, Vector3.forward));
		Assert.Equal(8, d.GetCurrentHealth());
		Assert.False(d.ReceiveDamage(2, 0, Vector3.zero, Vector3.forward));
		// Explosions keep their own window, and burn ticks give none.
		Assert.True(d.ReceiveDamage(1, 0, Vector3.zero, Vector3.forward, Damageable.DamageType.Explosion));
		Assert.False(d.ReceiveDamage(1, 0, Vector3.zero, Vector3.forward, Damageable.DamageType.Explosion));
		EngineLoop.RunFor(0.6f);
		Assert.True(d.ReceiveDamage(1, 0, Vector3.zero, Vector3.forward, Damageable.DamageType.FireDot));
		Assert.True(d.ReceiveDamage(1, 0, Vector3.zero, Vector3.forward, Damageable.DamageType.FireDot));
		Assert.Equal(5, d.GetCurrentHealth());
		Assert.False(d.CanHit(Vector3.zero, Damageable.DamageType.Fire));
		Assert.True(d.CanHit(Vector3.zero, Damageable.DamageType.Arrow));
		// A hit of zero damage reports that it did not land.
		Assert.False(d.ReceiveDamage(0, 0, Vector3.zero, Vector3.forward));
		d.ReceiveDamage(9, 0, Vector3.zero, Vector3.forward, Damageable.DamageType.Slam);
		Assert.False(d.IsAlive());
		// On death the enemy moves to the Corpses layer.
		Assert.Equal(LayerMask.NameToLayer("Corpses"), d.gameObject.layer);
	}

	[Fact]
	public void PoisonStacksIntoDamageAndDecays() {
		// A wait is made before the poison test starts.
		EngineLoop.RunFor(1.5f);
		bool ticked = false;
		// The loop applies a tick each frame until one reports damage, giving up after 25 frames.
		for (int i = 0; i < 25 && !ticked; i++) {
			ticked = hp.ApplyPoisonTick(0.5f, Color.green);
			EngineLoop.Step();
		}
		Assert.True(ticked);
		Assert.Equal(2, hp.GetCurrentHealth());
		// Without new ticks the stack falls away instead of hurting.
		hp.ApplyPoisonTick(0.5f, Color.green);
		EngineLoop.RunFor(3);
		Assert.Equal(2, hp.GetCurrentHealth());
	}

	[Fact]
	public void PoiseBreaksIntoAStaggerAndRecovers() {
		DamageableCharacter d = enemy(20, 2);
		PoiseControl poise = d.GetComponent<PoiseControl>();
		d.gameObject.AddComponent<StaggerProbe>();
		d.maxInvulTime = 0;
		// Each hit adds 1.5 poise damage against a meter of 2. The 1.2 s wait passes the 1 s
		// recovery delay, so the meter is empty again.
		d.ReceiveDamage(1, 1.5f, Vector3.zero, Vector3.forward);
		EngineLoop.RunFor(1.2f); // the meter refills after its delay
		d.ReceiveDamage(1, 1.5f, Vector3.zero, Vector3.forward);
		Assert.Equal(0, d.GetComponent<StaggerProbe>().staggers);
		// 1.5 + 1.5 = 3 reaches the meter's 2, so this hit staggers.
		d.ReceiveDamage(1, 1.5f, Vector3.zero, Vector3.forward);
		Assert.Equal(1, d.GetComponent<StaggerProbe>().staggers);
		// During the stagger's invulnerable period poise damage is ignored.
		d.ReceiveDamage(1, 5f, Vector3.zero, Vector3.forward);
		Assert.Equal(1, d.GetComponent<StaggerProbe>().staggers);
	}

	/// <summary>
	/// Counts the Stagger calls that reach the enemy's object.
	/// </summary>
	class StaggerProbe : MonoBehaviour {
		public int staggers;
		void Stagger() { staggers++; }
	}

	[Fact]
	public void BurnTicksFireDamageThenStops() {
		DamageableCharacter d = enemy(10);
		GameObject fire = new GameObject("Burn");
		fire.AddComponent<ParticleSystem>();
		BurnDebuff burn = fire.AddComponent<BurnDebuff>();
		burn.particles = fire.GetComponent<ParticleSystem>();
		burn.smokeParticles = new GameObject("Smoke").AddComponent<ParticleSystem>();
		burn.damage = 1;
		burn.tickTime = 0.5f;
		burn.totalTime = 3;
		// Init attaches the burn to the enemy. The 5 s run outlasts the 3 s burn.
		burn.Init(d);
		EngineLoop.RunFor(5);
		// Ticks run until a second before the end: at 0.5, 1, 1.5 and 2 seconds.
		Assert.Equal(6, d.GetCurrentHealth());
		// Once the burn is over, its particles have stopped.
		Assert.False(burn.particles.isPlaying);
	}

	[Fact]
	public void PickupsAndPlantsHeal() {
		EngineLoop.RunFor(0.1f);
		hitPlayer();
		EngineLoop.RunFor(1.5f);
		hitPlayer();
		// Two hits 1.5 s apart take health from 3 to 1.
		Assert.Equal(1, hp.GetCurrentHealth());

		GameObject pickup = new GameObject("HpPickup");
		pickup.AddComponent<SphereCollider>().isTrigger = true;
		pickup.AddComponent<HpPickup>();
		pickup.transform.position = player.transform.position;
		EngineLoop.RunFor(0.5f);
		Assert.Equal(2, hp.GetCurrentHealth());
		// The pickup heals one point and is destroyed; the heal box then does the same, bringing
		// health to 3.
		Assert.True(pickup == null);

		GameObject box = new GameObject("HealBox");
		box.AddComponent<BoxCollider>().isTrigger = true;
		box.AddComponent<HealBox>();
		box.transform.position = player.transform.position;
		EngineLoop.RunFor(0.5f);
		Assert.Equal(3, hp.GetCurrentHealth());
		Assert.True(box == null);

		EngineLoop.RunFor(1.5f);
		hitPlayer();
		GameObject plantObj = new GameObject("HealPlant");
		plantObj.SetActive(false);
		plantObj.AddComponent<Animator>();
		HealPlant plant = plantObj.AddComponent<HealPlant>();
		plant.id = "plant_1";
		plant.promptPlantSeed = new GameObject("SeedPrompt").AddComponent<ButtonPromptArea>();
		plant.fruitBone = new GameObject("Fruit").transform;
		HealFruit fruit = plantObj.AddComponent<HealFruit>();
		plantObj.SetActive(true);
		EngineLoop.Step(2);
		// Before the plant is grown, the fruit does not heal.
		fruit.Trigger(); // not grown yet: no healing
		Assert.Equal(2, hp.GetCurrentHealth());
		plant.Trigger();
		// Planting unlocks the plant's id and counts it in plant_count.
		Assert.True(GameSave.GetSaveData().IsKeyUnlocked("plant_1"));
		Assert.Equal(1, GameSave.GetSaveData().GetCountKey("plant_count"));
		plant.Anim_FullyGrown();
		fruit.Trigger();
		Assert.Equal(3, hp.GetCurrentHealth());
		// Eating the fruit heals one point and the plant is no longer fully grown.
		Assert.False(plant.IsFullyGrown());
	}
}
