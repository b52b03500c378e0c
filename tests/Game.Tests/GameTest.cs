// Shared set-up: each test starts from a clean engine, an empty save folder and the boot scene that the start program builds.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable {
	protected static readonly string dataPath = Path.Combine(Path.GetTempPath(), "GameTests-" + Environment.ProcessId);

	protected GameObject player => Boot.player;

	protected GameTest() {
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
		EngineLoop.Reset();
		if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
		Directory.CreateDirectory(dataPath);
		UnityEngine.Random.InitState(1);
		// The game's static state starts as in a new process.
		GameSave.currentSave = null;
		DoorTrigger.currentTargetDoor = "";
		DoorTrigger.spawnedAtDoor = false;
		LevelSpawn.currentSpawnID = "";
		GameRoomManager.Init();
		GameRoom.overrideFadeTime = 0f;
		GameRoom.startedFade = false;
		DamagePlane.killPlaneActive = false;
		LightNight.Reset();
		AI_Brain.brainsPaused = false;
		PotKey.ResetAll();
		PlayerGlobal.ResetStaticVars();
		PlayerGlobal.ClearSpawn();
		Boot.Build();
		ScreenFade.instance.UnLockFade();
		EngineLoop.Step(2);
	}

	// The button prompt prefab that a ButtonPromptArea shows, on a game UI canvas.
	protected static GameObject ButtonPromptPrefab() {
		GameObject canvas = new GameObject("Canvas");
		canvas.AddComponent<UI_Canvas>().gameUiRoot = canvas.transform;
		GameObject prefab = new GameObject("ButtonPrompt");
		prefab.transform.SetParent(Boot.prefabs.transform);
		ButtonPrompt bp = prefab.AddComponent<ButtonPrompt>();
		GameObject contents = new GameObject("Contents");
		contents.transform.SetParent(prefab.transform);
		bp.textPrompt = new GameObject("Text").AddComponent<TMPro.TextMeshProUGUI>();
		bp.textPrompt.transform.SetParent(contents.transform);
		bp.bgTrans = contents.AddComponent<RectTransform>();
		bp.tweenCurve = bp.tweenCurveX = AnimationCurve.Linear(0, 0, 1, 1);
		return prefab;
	}

	// A test fails if the loop caught an exception from the game's code during it.
	public void Dispose() {
		EngineLoop.Reset();
		Exception caught = Messages.caught;
		Messages.caught = null;
		Assert.True(caught == null, "The loop caught: " + caught);
	}
}
