// Keys and locks: keys unlock their locks; the state is kept in the save and restored on a scene load.
using UnityEngine;
using Xunit;

/// <summary>
/// The facts build keys and locks by hand in the loaded scene, advance the engine with
/// EngineLoop.Step or RunFor, and then check the lock states and the objects they switch; some
/// facts also check the key states kept by GameSave.GetSaveData.
/// </summary>
public class KeyLockTests : GameTest {
	// A key as a scene holds it: its fields are set before it wakes.
	static T MakeKey<T>(string id, string name = "Key") where T : BaseKey {
		// The object is made inactive before AddComponent so that the key's Awake waits for
		// SetActive(true), by which time uniqueId is already set; on an active object the
		// component would wake with its id still unset.
		GameObject g = new GameObject(name);
		g.SetActive(false);
		T key = g.AddComponent<T>();
		key.uniqueId = id;
		g.SetActive(true);
		return key;
	}

	/// <summary>
	/// Builds the lock inactive for the same reason: its key array and its single gated object must
	/// be in place before it wakes.
	/// </summary>
	static ActivationLock MakeGate(GameObject gate, params BaseKey[] keys) {
		GameObject g = new GameObject("GateLock");
		g.SetActive(false);
		ActivationLock l = g.AddComponent<ActivationLock>();
		l.key = keys;
		l.objectList = new[] { gate };
		g.SetActive(true);
		return l;
	}

	/// <summary>
	/// The BaseKey that carries the id is a separate component beside the HitKey; the facts pass
	/// that BaseKey, taken with GetComponent, to the gate.
	/// </summary>
	static HitKey MakeHitKey(string id) {
		GameObject g = new GameObject("HitKey");
		g.SetActive(false);
		g.AddComponent<MeshRenderer>();
		g.AddComponent<BaseKey>().uniqueId = id;
		HitKey hit = g.AddComponent<HitKey>();
		g.SetActive(true);
		return hit;
	}

	[Fact]
	public void HitKeyOpensGateAndSceneLoadRestoresIt() {
		HitKey hit = MakeHitKey("gate_key");
		GameObject gate = new GameObject("Gate");
		ActivationLock gateLock = MakeGate(gate, hit.GetComponent<BaseKey>());
		// Three frames let every component start; the gate is still active because its only key is
		// locked.
		EngineLoop.Step(3);
		Assert.True(gate.activeSelf);

		// The test expects a plain hit to be accepted (true). Two frames later the lock is open,
		// its gated object is switched off, and "gate_key" is unlocked in the save.
		Assert.True(hit.ReceiveDamage(1f, 1f, Vector3.zero, Vector3.zero));
		EngineLoop.Step(2);
		Assert.True(gateLock.IsUnlocked());
		Assert.False(gate.activeSelf);
		Assert.True(GameSave.GetSaveData().IsKeyUnlocked("gate_key"));

		GameSceneManager.LoadScene("lvl_Gate");
		EngineLoop.Step(3);
		// LoadScene destroys the old objects, and Unity's bool conversion of a destroyed object is
		// false.
		Assert.False(gate);
		// The rebuilt key reads the save: it reports unlocked before any frame runs, and one frame
		// is enough for the new lock to switch off its new gate.
		hit = MakeHitKey("gate_key");
		gate = new GameObject("Gate");
		MakeGate(gate, hit.GetComponent<BaseKey>());
		Assert.True(hit.IsUnlocked());
		EngineLoop.Step(1);
		Assert.False(gate.activeSelf);
	}

	[Fact]
	public void PlateAndTimedHitKeyHoldOnlyWhileTheirTermLasts() {
		// The plate starts inactive so that its child mesh, its trigger collider and its fields
		// are all set before it wakes; the child becomes GetChild(0), whose sink while pressed is
		// checked below.
		GameObject plateObj = new GameObject("Plate");
		plateObj.SetActive(false);
		new GameObject("PlateMesh").transform.SetParent(plateObj.transform);
		plateObj.AddComponent<BoxCollider>().isTrigger = true;
		PressurePlate plate = plateObj.AddComponent<PressurePlate>();
		plate.uniqueId = "";
		plate.resetTime = 0.5f;
		// The plate sits 20 units along x; moving the player to the origin takes them off it.
		plateObj.transform.position = new Vector3(20f, 0f, 0f);
		plateObj.SetActive(true);

		GameObject timedObj = new GameObject("TimedHitKey");
		timedObj.SetActive(false);
		timedObj.AddComponent<MeshRenderer>();
		BaseKey timedKey = timedObj.AddComponent<BaseKey>();
		HitKeyTimed timed = timedObj.AddComponent<HitKeyTimed>();
		timed.resetTime = 1f;
		timedObj.SetActive(true);

		GameObject gate = new GameObject("Gate");
		ActivationLock either = MakeGate(gate, plate, timedKey);
		// With useOrSwitch set, either key alone opens the gate; the plate by itself turns the
		// gate off at the first press.
		either.useOrSwitch = true;
		EngineLoop.Step(3);
		Assert.True(either.IsLocked());

		// The player stands on the plate: unlocked while on it and for resetTime after the press.
		player.transform.position = plateObj.transform.position;
		// The press lowers the mesh by 0.08. Leaving and then waiting 0.6 s runs past resetTime
		// 0.5, so the plate locks and the mesh returns to zero.
		EngineLoop.Step(3);
		Assert.True(plate.IsUnlocked());
		Assert.Equal(new Vector3(0f, -0.08f, 0f), plateObj.transform.GetChild(0).localPosition);
		Assert.False(gate.activeSelf);
		player.transform.position = Vector3.zero;
		EngineLoop.Step(3);
		Assert.True(plate.IsUnlocked());
		EngineLoop.RunFor(0.6f);
		Assert.True(plate.IsLocked());
		Assert.Equal(Vector3.zero, plateObj.transform.GetChild(0).localPosition);
		player.transform.position = plateObj.transform.position;
		// The player stands on the plate for a full second, longer than resetTime, so three frames
		// after they step off the plate is already locked: the 0.5 s is counted from the press,
		// not from leaving.
		EngineLoop.RunFor(1f);
		Assert.True(plate.IsUnlocked());
		player.transform.position = Vector3.zero;
		EngineLoop.Step(3);
		Assert.True(plate.IsLocked());
		Assert.True(either.IsLocked());

		// A laser does not press a hit switch; a hit holds it for resetTime.
		Assert.False(timed.ReceiveDamage(1f, 1f, Vector3.zero, Vector3.zero, Damageable.DamageType.Laser));
		Assert.True(timed.ReceiveDamage(1f, 1f, Vector3.zero, Vector3.zero));
		EngineLoop.Step(2);
		Assert.True(either.IsUnlocked());
		// 1.2 s exceeds the timed key's resetTime of 1 s, so the timed key locks again, and with
		// the plate also locked the gate lock locks too.
		EngineLoop.RunFor(1.2f);
		Assert.True(timed.IsLocked());
		Assert.True(either.IsLocked());
	}

	[Fact]
	public void CounterCombinedAndInvertedLocksFollowTheSave() {
		// The counter needs 3, and updateEachFrame lets it pick up changes in the save during the
		// later steps; the combined key needs the "boss_dead" entry in the save and the counter
		// itself.
		GameSave save = GameSave.GetSaveData();
		CounterKey counter = MakeKey<CounterKey>("souls_given");
		counter.requiredCount = 3;
		counter.otherKeys = new[] { "shrine_a", "" };
		counter.updateEachFrame = true;
		CombinedKey both = MakeKey<CombinedKey>("both_done");
		both.keys = new[] { "boss_dead" };
		both.realKeys = new BaseKey[] { counter };
		GameObject wall = new GameObject("Wall");
		// The inverted lock reads unlocked while the counter is locked, and with turnOn it
		// switches the wall, which starts inactive, on.
		ActivationLock inverted = MakeGate(wall, counter);
		inverted.invertLock = true;
		inverted.turnOn = true;
		wall.SetActive(false);
		EngineLoop.Step(2);
		Assert.True(inverted.IsUnlocked());
		Assert.True(wall.activeSelf);

		// After two increments the counter is still locked. Unlocking "shrine_a" in the save then
		// unlocks it, yet "souls_given" is not stored as unlocked, the inverted lock closes, and
		// the combined key still waits for "boss_dead".
		counter.IncreaseAndWriteKey();
		counter.IncreaseAndWriteKey();
		EngineLoop.Step(2);
		Assert.True(counter.IsLocked());
		save.SetKeyState("shrine_a", true);
		EngineLoop.Step(2);
		Assert.True(counter.IsUnlocked());
		Assert.False(save.IsKeyUnlocked("souls_given"));
		Assert.True(inverted.IsLocked());
		Assert.True(both.IsLocked());

		// Once both parts hold, the combined key unlocks and writes its own id "both_done" into
		// the save.
		save.SetKeyState("boss_dead", true);
		EngineLoop.Step(2);
		Assert.True(both.IsUnlocked());
		Assert.True(save.IsKeyUnlocked("both_done"));
	}

	/// <summary>
	/// With maxHealth 1, the 5 damage dealt below kills at once.
	/// </summary>
	static AI_Brain MakeEnemy(Vector3 pos) {
		GameObject e = new GameObject("Enemy");
		e.transform.position = pos;
		e.AddComponent<DamageableCharacter>().maxHealth = 1f;
		return e.AddComponent<AI_Brain>();
	}

	/// <summary>
	/// dontRespawnEnemies is set so that a later visit to the scene finds this key's enemies gone;
	/// lockPrefab is the icon the key copies for each enemy.
	/// </summary>
	static KillKey MakeKillKey(string id, AI_Brain[] enemies, GameObject lockIcon) {
		GameObject g = new GameObject("KillKey");
		g.SetActive(false);
		KillKey kill = g.AddComponent<KillKey>();
		kill.uniqueId = id;
		kill.enemies = enemies;
		kill.dontRespawnEnemies = true;
		kill.lockPrefab = lockIcon;
		kill.gridColumns = 2;
		g.SetActive(true);
		return kill;
	}

	[Fact]
	public void KillKeyUnlocksWhenEveryEnemyIsDeadAndKeepsThemDead() {
		// The icon lives under Boot.prefabs with an inactive "Smashed" child; two enemies give two
		// icon copies as children of the kill key.
		GameObject icon = new GameObject("LockIcon");
		icon.transform.SetParent(Boot.prefabs.transform);
		icon.AddComponent<MeshRenderer>();
		GameObject smashed = new GameObject("Smashed");
		smashed.SetActive(false);
		smashed.transform.SetParent(icon.transform);
		AI_Brain[] enemies = { MakeEnemy(new Vector3(0f, 0f, 30f)), MakeEnemy(new Vector3(3f, 0f, 30f)) };
		KillKey kill = MakeKillKey("arena_clear", enemies, icon);
		EngineLoop.Step(2);
		Assert.Equal(2, kill.transform.childCount);

		// Killing the first enemy turns on only its own icon's "Smashed" child; the key stays
		// locked until the second enemy dies.
		enemies[0].GetComponent<Damageable>().ReceiveDamage(5f, 0f, Vector3.zero, enemies[0].transform.position);
		EngineLoop.RunFor(0.5f);
		Assert.True(kill.IsLocked());
		Assert.True(kill.transform.GetChild(0).GetChild(0).gameObject.activeSelf);
		Assert.False(kill.transform.GetChild(1).GetChild(0).gameObject.activeSelf);
		enemies[1].GetComponent<Damageable>().ReceiveDamage(5f, 0f, Vector3.zero, enemies[1].transform.position);
		EngineLoop.RunFor(0.5f);
		Assert.True(kill.IsUnlocked());
		Assert.True(GameSave.GetSaveData().IsKeyUnlocked("arena_clear"));

		// Back in the arena, its enemies stay away.
		GameSceneManager.LoadScene("lvl_Arena");
		// On the reloaded scene a new enemy under a key with the saved id "arena_clear" is
		// switched off.
		EngineLoop.Step(2);
		enemies = new[] { MakeEnemy(new Vector3(0f, 0f, 30f)) };
		MakeKillKey("arena_clear", enemies, icon);
		EngineLoop.Step(2);
		Assert.False(enemies[0].gameObject.activeSelf);
	}

	[Fact]
	public void PlatformAppearsWhileItsKeyHoldsAndForGoodOnceItsUnlockKeyOpens() {
		// The lever drives the collider while it holds; forGood is the platform's unlockKey.
		BaseKey lever = MakeKey<BaseKey>("");
		BaseKey forGood = MakeKey<BaseKey>("");
		GameObject g = new GameObject("Platform");
		g.SetActive(false);
		BoxCollider solid = g.AddComponent<BoxCollider>();
		g.AddComponent<MeshRenderer>();
		PlatformLock platform = g.AddComponent<PlatformLock>();
		platform.key = new[] { lever };
		platform.unlockKey = forGood;
		platform.fadeOutOnLock = true;
		g.SetActive(true);
		// With the lever locked, the platform's collider starts disabled.
		EngineLoop.Step(2);
		Assert.False(solid.enabled);

		lever.Unlock();
		EngineLoop.Step(2);
		Assert.True(solid.enabled);
		lever.Lock();
		EngineLoop.Step(2);
		Assert.False(solid.enabled);

		// The lever is locked at this point, yet once unlockKey opens, the platform unlocks and
		// stays solid over the following frames.
		forGood.Unlock();
		EngineLoop.Step(2);
		Assert.True(platform.IsUnlocked());
		Assert.True(solid.enabled);
		EngineLoop.Step(2);
		Assert.True(solid.enabled);
	}
}
