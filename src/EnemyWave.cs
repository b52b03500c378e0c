/*
 * Records each direct child WaveEnemy's pose and prefab at Start, then plays a per-enemy spawn
 * sequence after SpawnWave. At an enemy's spawnDelay it places a spawn effect, and preSpawnTimer
 * seconds later it instantiates the enemy and registers its AI_Brain. Once every entry has
 * spawned, the wave ends when the count of living brains drops to nextWaveKillThreshold or below,
 * which unlocks the BaseKey on this object. Callers poll HasStartedSpawning and HasFinished, and
 * Reset relocks the key and clears the brains so the same wave can run again.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyWave : MonoBehaviour {
	private class SpawnEnemyData {
		public Vector3 position;
		public Quaternion rotation;
		public GameObject prefab;
		public float spawnDelay;
		public bool spawned;
		public bool preSpawned;
		public SpawnEffect currentSpawnEffect;
		public float preSpawnTimer = 1f;
		public float scale = 1f;
		public WaveEnemy spawnInfo;
	}
	public float spawnDelay = 1f;
	public int nextWaveKillThreshold;
	public GameObject spawnPrefab;

	private List<AI_Brain> brainList = new List<AI_Brain>();

	[HideInInspector]
	public int waveNumber;

	SpawnEnemyData[] enemyList;
	float spawnTimer;
	bool spawning;
	bool finishedSpawn;
	bool waveFinished;

	[Space]
	public Color debugColor = Color.white;

	public bool spawnScreenShake = true;

	public bool repeaterWave;

	BaseKey waveKey;
	// Use this for initialization
	void Start () {
		WaveEnemy[] list = GetComponentsInChildren<WaveEnemy>();
		enemyList = new SpawnEnemyData[list.Length];
		for (int i = 0; i < enemyList.Length; i++) {
			// Only direct children are recorded; a deeper WaveEnemy leaves a null slot that every
			// loop skips.
			if (list[i].transform.parent == transform) {
				enemyList[i] = new SpawnEnemyData();
				enemyList[i].position = list[i].transform.position;
				enemyList[i].rotation = list[i].transform.rotation;
				enemyList[i].prefab = list[i].prefab;
				enemyList[i].spawnDelay = list[i].spawnDelay;
				enemyList[i].scale = list[i].scale;
				enemyList[i].spawnInfo = list[i];
			}
		}
		waveKey = GetComponent<BaseKey>();
	}

	public void SpawnWave(GameObject sp) {
		if (!finishedSpawn) {
			Debug.Log("SPAWN WAVE: " + name);
			spawnPrefab = sp;
			spawning = true;
			// Starting the timer at minus spawnDelay holds back the whole wave: with spawnDelay 1
			// and an enemy spawnDelay of 0.5, its effect appears 1.5 s after SpawnWave.
			spawnTimer = -spawnDelay;
		}
	}
	void FixedUpdate() {
		if (!waveFinished) {
			int alive = 0;
			if (brainList.Count > 0) {
				for (int i = 0; i < brainList.Count; i++) {
					if (brainList[i].IsAlive()) {
						alive++;
					}
				}
			}
			if (finishedSpawn) {
				// alive counts brains registered by spawnEnemy or AddBrain, so with a threshold of
				// 2 the wave ends while two enemies are still alive.
				if (alive <= nextWaveKillThreshold) {
					endWave();
				}
			} else {
				if (spawning) {
					bool done = false;
					spawnTimer += Time.fixedDeltaTime;
					int count = 0;
					float waitTime = 999f;
					for (int i = 0; i < enemyList.Length; i++) {
						if (enemyList[i] != null && !enemyList[i].spawned && !enemyList[i].preSpawned) {
							count++;
							if (enemyList[i].spawnDelay < waitTime) {
								waitTime = enemyList[i].spawnDelay;
							}
						}
					}
					engageCombat();
					// Any entry not yet spawned sets done, so spawning ends only on the first step
					// in which every entry has spawned.
					if (spawnTimer >= 0f) {
						for (int i = 0; i < enemyList.Length; i++) {
							if (enemyList[i] != null && !enemyList[i].spawned) {
								if (!enemyList[i].preSpawned && enemyList[i].spawnDelay <= spawnTimer) {
									spawnPreSpawnPrefab(enemyList[i]);
								}
								done = true;
								// The enemy appears preSpawnTimer seconds after its effect, 1 s by
								// default.
								if (enemyList[i].spawnDelay + enemyList[i].preSpawnTimer <= spawnTimer) {
									spawnEnemy(enemyList[i]);
								}
							}
						}
						if (!done) {
							endSpawn();
						}
					}
				}
			}
		}
	}
	public void AddBrain(AI_Brain b) {
		brainList.Add(b);
	}
	void endSpawn() {
		spawning = false;
		finishedSpawn = true;
	}
	void spawnPreSpawnPrefab(SpawnEnemyData data) {
		data.preSpawned = true;		
		// A scale of zero or below, or no effect prefab, skips the visual but still marks the
		// entry, so the enemy still follows on schedule.
		if (data.scale > 0f && spawnPrefab) {
			GameObject g = Instantiate(spawnPrefab, data.position, data.rotation);
			g.transform.SetParent(transform);
			data.currentSpawnEffect = g.GetComponent<SpawnEffect>();
			if (data.currentSpawnEffect) {
				data.currentSpawnEffect.maxScale = data.scale;
			}
		}
	}
	void spawnEnemy(SpawnEnemyData data) {
		if (spawnScreenShake) {
			ScreenShake.ShakeXY(4, 12, 6, 0f);
		}
		data.spawned = true;
		GameObject g = Instantiate(data.prefab, data.position, data.rotation);
		g.transform.SetParent(transform);
		if (data.spawnInfo != null) {
			data.spawnInfo.DidSpawn(g);
			Destroy(data.spawnInfo);
		}
		SoundEngine.Event("WaveBattleEnemySpawn");
		SpawnableObject s = g.GetComponent<SpawnableObject>();
		if (s) {
			s.Spawn();
		}
		AI_Brain b = g.GetComponent<AI_Brain>();
		if (b) {
			// Spawned brains are set to track the player at any range and angle, and ranged
			// activation is switched off below, so they engage at once.
			b.SetWave(this);
			b.alwaysKnowWherePlayerIs = true;
			b.alwaysKnowWherePlayerIs = true;
			b.fov = 360f;
			b.visionDistance = 999f;
			b.cullAtRange = false;
			brainList.Add(b);
		}
		RangedActivationCheck r = g.GetComponent<RangedActivationCheck>();
		if (r) {
			r.activationRange = 9999f;
			r.enabled = false;
		}
		if (data.currentSpawnEffect) {
			data.currentSpawnEffect.DidSpawnEnemy();
		}
	}
	void engageCombat() {
		for (int i = 0; i < brainList.Count; i++) {
			brainList[i].CommunicateTargetPosition(PlayerGlobal.instance.transform.position);
		}
	}
	void endWave() {
		if (!waveFinished) {
			waveFinished = true;
			if (waveKey) {
				waveKey.Unlock();
			}
		}
	}

	public bool HasStartedSpawning() {
		return spawning;
	}
	public bool HasFinished() {
		return waveFinished;
	}

	public void ManuallyEndWave() {
		// Marking every entry spawned, together with finishedSpawn, sends FixedUpdate straight to
		// the kill-threshold check that ends the wave.
		spawning = true;
		waveFinished = false;
		finishedSpawn = true;
		for (int i = 0; i < enemyList.Length; i++) {
			if (enemyList[i] != null) {
				enemyList[i].spawned = true;
			}
		}

	}
	public void Reset() {
		spawning = false;
		waveFinished = false;
		finishedSpawn = false;
		if (waveKey) {
			waveKey.Lock();
		}
		brainList.Clear();
		spawnTimer = 0f;
		for (int i = 0; i < enemyList.Length; i++) {
			if (enemyList[i] != null) {
				enemyList[i].preSpawned = false;
				enemyList[i].spawned = false;
			}
		}
	}
}
