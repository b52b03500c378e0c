// Spawners and waves.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests of wave arenas and spawners built in code, advanced by EngineLoop.RunFor and checked by
/// counting live enemies with living().
/// </summary>
public class SpawnerTests : GameTest {
	// An arena as a scene holds it: a trigger key, the controller with its completion key, and waves of grunts.
	static EnemyWaveController arena(BaseKey trigger, string doneId, params int[] wavesizes) {
		// The grunt template sits under Boot.prefabs, which living() skips, so it never counts as
		// a live enemy.
		GameObject prefab = EnemyTests.Grunt(Vector3.zero, Boot.prefabs.transform).gameObject;
		GameObject root = new GameObject("Arena");
		root.SetActive(false);
		// The completion key: once every wave is dead it is found unlocked in the save, and if the
		// save already holds it, a non-repeating arena switches itself off.
		if (doneId != null) root.AddComponent<BaseKey>().uniqueId = doneId;
		EnemyWaveController controller = root.AddComponent<EnemyWaveController>();
		controller.key = new[] { trigger };
		// The time slowdown curve runs from 0.2 to 1; three seconds after the battle ends,
		// timeScale is back at 1.
		controller.timeSlowdown = AnimationCurve.Linear(0, 0.2f, 1, 1);
		for (int w = 0; w < wavesizes.Length; w++) {
			GameObject wave = new GameObject("Wave" + w);
			wave.transform.SetParent(root.transform);
			wave.AddComponent<EnemyWave>();
			for (int i = 0; i < wavesizes[w]; i++) {
				GameObject spot = new GameObject("Enemy" + i);
				spot.transform.SetParent(wave.transform);
				// Spawn spots are 3 apart on x starting at -3, giving -3, 0, 3 for a wave of
				// three, all at z -8.
				spot.transform.position = new Vector3(i * 3 - 3, 0, -8);
				spot.AddComponent<WaveEnemy>().prefab = prefab;
			}
		}
		// Activated only after every wave and spot is attached, so the controller starts with its
		// full layout.
		root.SetActive(true);
		return controller;
	}

	static List<AI_Brain> living() {
		List<AI_Brain> list = new List<AI_Brain>();
		foreach (AI_Brain b in Object.FindObjectsOfType<AI_Brain>()) {
			// Only living brains outside the template parent are counted.
			if (b.IsAlive() && b.transform.parent != Boot.prefabs.transform) list.Add(b);
		}
		return list;
	}

	static void killAll(List<AI_Brain> list) {
		// 99 damage kills every enemy the tests here spawn.
		foreach (AI_Brain b in list) b.GetComponent<Damageable>().ReceiveDamage(99, 0, Vector3.zero, b.transform.position);
	}

	[Fact]
	public void UnlockedArenaBringsItsWavesThenUnlocksItsKey() {
		BaseKey trigger = new GameObject("Trigger").AddComponent<BaseKey>();
		EnemyWaveController controller = arena(trigger, "arena_waves_done", 2, 1);
		// Nothing spawns while the trigger is locked.
		EngineLoop.RunFor(3);
		Assert.Empty(living());

		// Waves of 2 and then 1: the second comes only after the first is dead, and completion
		// follows the last kill.
		trigger.Unlock();
		EngineLoop.RunFor(3);
		List<AI_Brain> first = living();
		Assert.Equal(2, first.Count);
		// Wave enemies are spawned always knowing where the player is.
		Assert.True(first[0].alwaysKnowWherePlayerIs);
		killAll(first);
		EngineLoop.RunFor(3);
		List<AI_Brain> second = living();
		Assert.Single(second);
		Assert.False(controller.IsBattleComplete());
		killAll(second);
		EngineLoop.RunFor(1);
		Assert.True(controller.IsBattleComplete());
		Assert.True(GameSave.GetSaveData().IsKeyUnlocked("arena_waves_done"));
		EngineLoop.RunFor(3);
		Assert.Equal(1f, Time.timeScale, 3);
	}

	[Fact]
	public void AFinishedArenaStaysDone() {
		// The completion key is already saved, so the arena deactivates and spawns nothing even
		// when triggered.
		GameSave.GetSaveData().SetKeyState("arena_saved_done", true, false);
		BaseKey trigger = new GameObject("Trigger").AddComponent<BaseKey>();
		EnemyWaveController controller = arena(trigger, "arena_saved_done", 1);
		trigger.Unlock();
		EngineLoop.RunFor(3);
		Assert.False(controller.gameObject.activeSelf);
		Assert.Empty(living());
	}

	[Fact]
	public void ArenasWithoutACompletionKeyOrAlreadyDoneEndAfterTheirLastWave() {
		BaseKey trigger = new GameObject("Trigger").AddComponent<BaseKey>();
		// Three spawners share one trigger: an arena without a completion key, a saved arena
		// marked repeatBattle, and a plain EnemySpawner at x 6; each brings its single enemy (3 in
		// all) and none return after they die.
		arena(trigger, null, 1);
		GameSave.GetSaveData().SetKeyState("arena_again_done", true, false);
		EnemyWaveController again = arena(trigger, "arena_again_done", 1);
		again.repeatBattle = true;
		GameObject root = new GameObject("Spawner");
		root.SetActive(false);
		root.AddComponent<EnemySpawner>().key = new[] { trigger };
		GameObject wave = new GameObject("Wave");
		wave.transform.SetParent(root.transform);
		wave.AddComponent<EnemyWave>();
		GameObject spot = new GameObject("Enemy");
		spot.transform.SetParent(wave.transform);
		spot.transform.position = new Vector3(6, 0, -8);
		spot.AddComponent<WaveEnemy>().prefab = EnemyTests.Grunt(Vector3.zero, Boot.prefabs.transform).gameObject;
		root.SetActive(true);

		trigger.Unlock();
		EngineLoop.RunFor(3);
		Assert.Equal(3, living().Count);
		killAll(living());
		EngineLoop.RunFor(3);
		Assert.Empty(living());
	}

	[Fact]
	public void RepeatingSpawnerRefillsItsWaveUntilItsEndKey() {
		GameObject prefab = EnemyTests.Grunt(Vector3.zero, Boot.prefabs.transform).gameObject;
		BaseKey trigger = new GameObject("Trigger").AddComponent<BaseKey>();
		BaseKey end = new GameObject("End").AddComponent<BaseKey>();
		GameObject root = new GameObject("Spawner");
		root.SetActive(false);
		BaseKey done = root.AddComponent<BaseKey>();
		EnemySpawnerRepeat spawner = root.AddComponent<EnemySpawnerRepeat>();
		spawner.key = new[] { trigger };
		spawner.endKey = end;
		GameObject wave = new GameObject("Wave");
		wave.transform.SetParent(root.transform);
		wave.AddComponent<EnemyWave>();
		GameObject spot = new GameObject("Enemy");
		spot.transform.SetParent(wave.transform);
		spot.transform.position = new Vector3(0, 0, -8);
		spot.AddComponent<WaveEnemy>().prefab = prefab;
		root.SetActive(true);

		trigger.Unlock();
		EngineLoop.RunFor(3);
		Assert.Single(living());
		killAll(living());
		EngineLoop.RunFor(3);
		Assert.Single(living());
		Assert.False(done.IsUnlocked());
		// The end key is unlocked before the kill, so the living enemy is the last one.
		end.Unlock();
		killAll(living());
		EngineLoop.RunFor(1);
		Assert.True(done.IsUnlocked());
		EngineLoop.RunFor(3);
		Assert.Empty(living());
	}

	[Fact]
	public void SpawnerCountsItsLivingEnemies() {
		Spawner spawner = new GameObject("Spawner").AddComponent<Spawner>();
		spawner.prefabList = new[] { EnemyTests.Grunt(Vector3.zero, Boot.prefabs.transform).gameObject };
		GameObject a = spawner.SpawnEnemyAt(0, new Vector3(0, 0, -6));
		spawner.SpawnEnemyAt(0, new Vector3(3, 0, -6));
		// Index 1 is past the one-entry prefabList: the call returns null and adds nothing, so the
		// count stays 2.
		Assert.Null(spawner.SpawnEnemyAt(1, Vector3.zero));
		Assert.Equal(2, spawner.GetEnemyCount());
		// Enemies from SpawnEnemyAt get a 360-degree field of view.
		Assert.Equal(360f, a.GetComponent<AI_Brain>().fov);
		// Two frames let the spawned enemies start before one is killed; half a second after its
		// death the count drops to 1.
		EngineLoop.Step(2);
		a.GetComponent<Damageable>().ReceiveDamage(99, 0, Vector3.zero, a.transform.position);
		EngineLoop.RunFor(0.5f);
		Assert.Equal(1, spawner.GetEnemyCount());
	}

	static GameObject slimePrefab(int amount) {
		GameObject g = new GameObject("Slime" + amount);
		g.transform.SetParent(Boot.prefabs.transform);
		g.AddComponent<Rigidbody>();
		g.AddComponent<SphereCollider>().center = Vector3.up * 0.5f;
		g.AddComponent<GroundSensor>();
		g.AddComponent<Animator>();
		g.AddComponent<CharacterMovementControl>();
		g.AddComponent<AI_Pathfinder>();
		// Health and slimeAmount both equal amount (1, 2 or 4).
		g.AddComponent<DamageableCharacter>().maxHealth = amount;
		g.AddComponent<AI_Slime>().slimeAmount = amount;
		return g;
	}

	[Fact]
	public void SlimeSpawnerFillsItsRoomWhileUnlocked() {
		BaseKey trigger = new GameObject("Trigger").AddComponent<BaseKey>();
		GameObject pipe = new GameObject("SlimePipe");
		pipe.SetActive(false);
		pipe.transform.position = new Vector3(0, 0, -10);
		SlimeSpawn spawn = pipe.AddComponent<SlimeSpawn>();
		spawn.key = new[] { trigger };
		spawn.slime1Prefab = slimePrefab(1);
		spawn.slime2Prefab = slimePrefab(2);
		spawn.slime4Prefab = slimePrefab(4);
		// The cap counts slime amount, not bodies: the live slimes' amounts add up to 3 and
		// currentSlimeCount is 3; equal min and max times fix the interval at 0.5 seconds.
		spawn.maxSlimeCount = 3;
		spawn.minTimeBetweenSpawn = 0.5f;
		spawn.maxTimeBetweenSpawn = 0.5f;
		pipe.SetActive(true);
		EngineLoop.RunFor(2);
		Assert.Empty(living());

		trigger.Unlock();
		EngineLoop.RunFor(4);
		int total = 0;
		foreach (AI_Brain b in living()) total += ((AI_Slime)b).slimeAmount;
		Assert.Equal(3, total);
		Assert.Equal(3, spawn.currentSlimeCount);
		// Killed slimes free their room and are replaced.
		killAll(living());
		EngineLoop.RunFor(0.1f);
		Assert.Empty(living());
		EngineLoop.RunFor(4);
		Assert.NotEmpty(living());
	}

	[Fact]
	public void SludgeSpawnerPushesSludgesThroughItsPipeUpToItsCount() {
		GameObject sludge = new GameObject("Sludge");
		sludge.transform.SetParent(Boot.prefabs.transform);
		sludge.AddComponent<Rigidbody>();
		sludge.AddComponent<SphereCollider>().center = Vector3.up * 0.5f;
		sludge.AddComponent<GroundSensor>();
		sludge.AddComponent<CharacterMovementControl>();
		sludge.AddComponent<AI_Pathfinder>();
		sludge.AddComponent<DamageableCharacter>().maxHealth = 1;
		// Health 1, hopping every second, with a Jiggler on a Model child.
		sludge.AddComponent<AI_SludgeBrain>().timeBetweenHops = 1f;
		GameObject model = new GameObject("Model");
		model.transform.SetParent(sludge.transform);
		model.AddComponent<Jiggler>();
		GameObject pipe = new GameObject("SludgePipe");
		pipe.SetActive(false);
		pipe.transform.position = new Vector3(0, 0, -10);
		SludgeSpawner spawner = pipe.AddComponent<SludgeSpawner>();
		spawner.sludgePrefab = sludge;
		// The blob starts hidden; the spawner shows it while it travels along the pipe.
		spawner.blob = new GameObject("Blob");
		spawner.blob.SetActive(false);
		spawner.scaleCurve = AnimationCurve.Linear(0, 0, 1, 1);
		// The pipe starts at z -10 and is 4 long, so the sludge appears at -10 + 4 = -6.
		spawner.pipeLength = 4;
		spawner.maxSpawnCount = 2;
		spawner.timeToWait = 0.5f;
		pipe.SetActive(true);

		// The blob slides along the pipe, swells, and becomes a sludge at its end.
		EngineLoop.RunFor(1f);
		Assert.True(spawner.blob.activeSelf);
		// One second in, the blob is partway along the pipe, between z -9.5 and -7, with no sludge
		// yet.
		Assert.InRange(spawner.blob.transform.position.z, -9.5f, -7f);
		Assert.Empty(spawner.sludgeList);
		EngineLoop.RunFor(1f);
		Assert.False(spawner.blob.activeSelf);
		Assert.Single(spawner.sludgeList);
		Assert.Equal(-6f, spawner.sludgeList[0].transform.position.z, 0);

		// It stops at its count; a killed sludge frees room for the next.
		EngineLoop.RunFor(4f);
		Assert.Equal(2, spawner.sludgeList.Count);
		Assert.False(spawner.blob.activeSelf);
		// The sludges are copied into a List<AI_Brain>, the type killAll takes, separate from the
		// list the spawner keeps.
		killAll(new List<AI_Brain>(spawner.sludgeList));
		EngineLoop.RunFor(4f);
		Assert.True(spawner.sludgeList.Count > 0);
		// The dead are dropped from the list and replaced, so it holds only living sludges.
		Assert.All(spawner.sludgeList, s => Assert.True(s.IsAlive()));
	}
}
