/*
 * Loads the game's scenes by name through SceneManager and lives across scene loads (one instance;
 * the static calls make it when none exists yet). LoadScene loads on this manager's next Update;
 * LoadSceneFadeOut first fades the screen out through ScreenFade (callers may start their own fade
 * instead) and loads once the fade has finished. With fadeSound the scene's sound is faded out by
 * the Wwise "SceneExit" event, which the callers that end the scene's sound post themselves
 * (DoorTrigger passes its callSceneExitWwiseEvent flag on as fadeSound), so the manager leaves
 * the sound to them; cutscenes that carry their music over pass false. After a load the
 * screen fades back in over the fade-in time, which SetFadeInTime changes for the next load only.
 * Every load writes the save unless DontSaveNext was called; ReloadSaveOnLoad makes the next load
 * read the save back from its file instead and take its spawn point. A new scene starts with no
 * player spawned at a door, so DoorTrigger, ForceSpawnPoint and the shortcut doors place the
 * player from DoorTrigger.currentTargetDoor, LevelSpawn.currentSpawnID and the save.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameSceneManager : MonoBehaviour {
	public static GameSceneManager instance;

	public float defaultFadeInTime = 0.5f;
	/// <summary>
	/// Scene that ReturnToTitle loads. When empty, the scene that was open when this manager woke is
	/// used: the game starts in the title scene, which loads the manager's scene beside it.
	/// </summary>
	public string titleScene;

	static bool dontSaveNext;
	static bool reloadSaveNext;
	/// <summary>
	/// Negative means the next load fades in over defaultFadeInTime.
	/// </summary>
	static float nextFadeInTime = -1f;

	/// <summary>
	/// Scene waiting to be loaded; null when no load is pending.
	/// </summary>
	string pendingScene;
	bool waitForFade;
	float fadeOutTime;
	float waitTimer;
	bool toTitle;
	bool fadeInPending;
	float restartTimer;

	void Awake() {
		if(instance != null && instance != this) {
			Destroy(this);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		if(string.IsNullOrEmpty(titleScene)) {
			titleScene = GetCurrentSceneName();
		}
	}

	void OnDestroy() {
		if(instance == this) {
			instance = null;
		}
	}

	static GameSceneManager get() {
		if(instance == null) {
			GameObject g = new GameObject("GameSceneManager");
			g.AddComponent<GameSceneManager>();
		}
		return instance;
	}

	public static void LoadScene(string sceneName, bool fadeSound = true) {
		get().request(sceneName, 0f, false, fadeSound);
	}

	public static void LoadSceneFadeOut(string sceneName, float time, bool fadeSound = true) {
		get().request(sceneName, time, true, fadeSound);
	}

	public static void SetFadeInTime(float t) {
		nextFadeInTime = t;
	}

	public static void DontSaveNext() {
		dontSaveNext = true;
	}

	public static void ReloadSaveOnLoad() {
		reloadSaveNext = true;
	}

	public static void ReturnToTitle() {
		GameSceneManager m = get();
		if(string.IsNullOrEmpty(m.titleScene)) {
			Debug.LogError("GameSceneManager: no title scene known");
			return;
		}
		m.request(m.titleScene, 0f, false, false);
		m.toTitle = true;
	}

	public static string GetCurrentSceneName() {
		return SceneManager.GetActiveScene().name;
	}

	/// <summary>
	/// After a death: back to the save's spawn scene, at its spawn door.
	/// </summary>
	public void Respawn() {
		GameSave save = GameSave.GetSaveData();
		string scene = save.GetSpawnScene();
		if(string.IsNullOrEmpty(scene)) {
			scene = GetCurrentSceneName();
		}
		string spawnId = save.GetSpawnID();
		LevelSpawn.currentSpawnID = spawnId == null ? "" : spawnId;
		DoorTrigger.currentTargetDoor = "";
		restartTimer = 0f;
		request(scene, 0f, false, true);
	}

	/// <summary>
	/// Respawns after delay seconds of real time.
	/// </summary>
	public void Restart(float delay) {
		if(delay <= 0f) {
			Respawn();
		} else {
			restartTimer = delay;
		}
	}

	public bool IsLoading() {
		return pendingScene != null || fadeInPending || restartTimer > 0f;
	}

	void request(string sceneName, float time, bool fadeOut, bool fadeSound) {
		Debug.Log("GameSceneManager load: " + sceneName + " fadeOut: " + fadeOut + " time: " + time + " fadeSound: " + fadeSound);
		pendingScene = sceneName;
		waitForFade = fadeOut;
		fadeOutTime = time;
		waitTimer = 0f;
		toTitle = false;
		if(fadeOut && ScreenFade.instance) {
			ScreenFade.instance.FadeOut(time);
		}
	}

	// Real time is used throughout, so loads also go on while the game is paused.
	void Update() {
		float dt = Time.unscaledDeltaTime;

		if(restartTimer > 0f) {
			restartTimer -= dt;
			if(restartTimer <= 0f) {
				Respawn();
			}
		}

		if(pendingScene != null) {
			waitTimer += dt;
			if(!waitForFade || fadeOutDone()) {
				load();
			}
		} else if(fadeInPending) {
			fadeInPending = false;
			float t = nextFadeInTime >= 0f ? nextFadeInTime : defaultFadeInTime;
			nextFadeInTime = -1f;
			if(ScreenFade.instance) {
				ScreenFade.instance.FadeIn(t);
			}
		}
	}

	bool fadeOutDone() {
		// A fade that cannot finish (scaled time stopped) gives up a second after it should have
		// ended.
		if(waitTimer >= fadeOutTime + 1f) {
			return true;
		}
		return waitTimer >= fadeOutTime && !(ScreenFade.instance && ScreenFade.instance.IsFadingOut());
	}

	void load() {
		string sceneName = pendingScene;
		pendingScene = null;

		GameSave save = GameSave.GetSaveData();
		if(reloadSaveNext) {
			save.Load(true);
			save.LoadSpawnPoint();
		} else if(!dontSaveNext) {
			// Writing the save also resets the spawn id to the saved one; the id set for this load
			// is kept.
			string spawnId = LevelSpawn.currentSpawnID;
			save.AutoSave();
			LevelSpawn.currentSpawnID = spawnId;
		}
		reloadSaveNext = false;
		dontSaveNext = false;

		if(toTitle) {
			toTitle = false;
			Time.timeScale = 1f;
		}

		DoorTrigger.spawnedAtDoor = false;
		// The old scene's rooms go with it; the new scene's rooms add themselves as they wake.
		GameRoomManager.Init();
		fadeInPending = true;
		SceneManager.LoadScene(sceneName);
	}
}
