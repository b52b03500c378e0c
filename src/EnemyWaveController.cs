/*
 * Runs the child EnemyWave components in hierarchy order once this lock unlocks, starting each
 * only after the previous one reports finished. When the last wave ends, it unlocks the BaseKey on
 * this object. After that, Update slows game time along timeSlowdown and eases the
 * CameraFocusObject strength back to zero; during the battle it eases that strength up from zero
 * to the value captured in Awake. When dissolveCorpses is set, RagdollControl.dissolveCorpses is
 * switched on for the battle and off again at completion or on destroy.
 */
using UnityEngine;
using UnityEngine.Events;

public class EnemyWaveController : BaseLock {

	public GameObject spawnPrefab;

	EnemyWave[] waveList;
	bool spawn;
	int currentIndex;

	public float endZoomPower = 0.3f;

	BaseKey completeKey;
	public float startDelayTime;
	float delayTimer;
	float endTimer;
	public AnimationCurve timeSlowdown;
	public AnimationCurve zoomCurve;
	public bool dissolveCorpses;
	// Use this for initialization
	CameraFocusObject camFocus;
	float camStr;
	float camTween = 1f;
	/// <summary>
	/// Awake stores the configured focus strength and zeroes it, so the camera pull begins only
	/// once spawning does.
	/// </summary>
	void Awake() {
		camFocus = GetComponent<CameraFocusObject>();
		if (camFocus) {
			camStr = camFocus.strength;
			camFocus.strength = 0f;
		}
	}
	protected override void Start() {
		base.Start();
		init();
	}
	protected override void doLoadCheck() {
		Debug.Log("BATTLETEST: load check");
		if (shouldUnlock()) {
			Unlock(false);
			forceOpen();
		}
		doneLoadCheck = true;
	}

	public bool repeatBattle;

	public string waveBattleTriggerSoundId = "WaveBattleTrigger";

	public Transform initialRespawnLocation;
	bool didInit;
	/// <summary>
	/// didInit lets both Start and doUnlock call this while setup runs once.
	/// </summary>
	void init() {
		if (!didInit) {
			didInit = true;
			waveList = GetComponentsInChildren<EnemyWave>();
			completeKey = GetComponent<BaseKey>();
			// A battle that is already completed and not set to repeat hides its whole object.
			if (!repeatBattle && completeKey != null && completeKey.IsUnlocked(true)) {
				gameObject.SetActive(false);
			}
			if (completeKey != null) {
				Debug.Log("BATTLETEST: Initialise EnemyWaveController: " + name + " repeatBattle: " + repeatBattle + " completeKey: " + completeKey.IsUnlocked());
			} else {
				Debug.Log("BATTLETEST: Initialise EnemyWaveController: " + name + " repeatBattle: " + repeatBattle + " completeKey none");
			}
		}
	}
	void FixedUpdate() {
		if (spawn) {
			if (delayTimer >= startDelayTime) {
				// SpawnWave is called each step until the wave reports it has started; the wave
				// ignores the call once it has finished spawning.
				if (!waveList[currentIndex].HasStartedSpawning()) {
					waveList[currentIndex].SpawnWave(spawnPrefab);
				}
				if (waveList[currentIndex].HasFinished()) {
					currentIndex++;
					if (currentIndex >= waveList.Length) {
						completeBattle();
						spawn = false;
					}
				}
			} else {
				delayTimer += Time.deltaTime;
			}
		}
	}

	protected override void Update() {
		base.Update();
		if (completeKey != null && completeKey.IsUnlocked()) {
			if (endTimer < 1f) {
				GameTools.SetGameTimeScale(timeSlowdown.Evaluate(endTimer));
				// Dividing unscaled time by two stretches the slowdown curve over 2 real seconds,
				// unaffected by the time scale it sets.
				endTimer += Time.unscaledDeltaTime/2f;
				ScreenShake.StopShake();
			}
			if (camTween > 0f && camFocus) {
				camTween -= Time.unscaledDeltaTime/2f;
				if (camTween < 0f) { camTween = 0f; }
				camFocus.strength = camTween * camStr;
			}
		} else {
			if (spawn) {
				if (camStartTween < 1f && camFocus) {
					if (camStartTween < 1f) { camStartTween += Time.deltaTime/2f; }
					if (camStartTween > 1f) { camStartTween = 1f; }
					camFocus.strength = camStr * camStartTween;
				}
			}
		}
	}
	float camStartTween;
	protected override void doUnlock() {
		init();
		base.doUnlock();
		Debug.Log("BATTLETEST: doUnlock - spawn: " + spawn);
		if (!spawn) {
			spawn = true;
			if (initialRespawnLocation != null) {
				PlayerGlobal.instance.SetSafePos(initialRespawnLocation.position);
			}
		}
		if (waveBattleTriggerSoundId != "") {
			SoundEngine.Event(waveBattleTriggerSoundId);
		}
		if (completeKey == null || completeKey.IsLocked()) {
			if (dissolveCorpses) {
				RagdollControl.dissolveCorpses = true;
			}
		}
	}

	public string wwiselastKill = "WaveBattleLastKill";

	void completeBattle() {
		if (completeKey == null || completeKey.IsLocked()) {
			Debug.Log("BATTLETEST: Complete");
			spawn = false;
			SoundEngine.Event(wwiselastKill, gameObject);
			if (completeKey != null) {
				completeKey.Unlock();
			}
			FovZoom.instance.Zoom(endZoomPower, 2f, zoomCurve);
			if (dissolveCorpses) {
				RagdollControl.dissolveCorpses = false;
			}
		}
	}
	public bool IsBattleComplete() {
		// Requires a BaseKey on this object.
		return completeKey.IsUnlocked();
	}

	void OnDrawGizmos () {
		// Numbers the waves in hierarchy order while drawing in the editor.
		EnemyWave[] waveList = GetComponentsInChildren<EnemyWave>();
		for (int i = 0; i < waveList.Length; i++) {
			waveList[i].waveNumber = i;
		}
	}
	void OnDestroy() {
		Debug.Log("BATTLETEST:Destroy: " + name);
		if (dissolveCorpses) {
			RagdollControl.dissolveCorpses = false;
		}
	}
}
