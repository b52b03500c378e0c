// The program's start: does the engine's part. It builds the objects that the game's boot scene holds,
// with the game's own classes, steps the engine stand-in's loop, and enters each typed line into the
// game's console. End of input quits the application.
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;

public static class Program {
	public static void Main(string[] args) {
		Boot.Build();
		EngineLoop.Step(2);
		int shown = 0;
		string line;
		while (!EngineLoop.quitRequested && (line = Console.ReadLine()) != null) {
			if (line.Trim() == "") continue;
			GameConsole.EnterText(line);
			EngineLoop.Step(2);
			for (; shown < GameConsoleLog.MaxInputLines(); shown++) {
				Console.WriteLine("> " + GameConsoleLog.GetInput(shown, false));
			}
		}
		EngineLoop.Quit();
	}
}

// The boot scene, as the engine would load it: the managers, the item database, the player and the console.
public static class Boot {
	// Every item id that the game's code names.
	public static readonly string[] itemIds = {
		"sword", "upgrade_sword", "upgrade_roll", "upgrade_arrow", "upgrade_bomb", "upgrade_fire", "upgrade_hook",
		"currency", "seed", "truth_keys", "heart_shard", "arrow_shard", "stat_melee", "stat_dexterity", "stat_haste",
		"stat_magic", "truthtablet_7"
	};

	public static GameObject player;

	public static void Build() {
		SceneManager.buildScenes.Clear();
		SceneManager.buildScenes.Add("_BOOT");

		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<PostProcessLayer>();
		cam.AddComponent<HBAO>();
		PostProcessProfile profile = ScriptableObject.CreateInstance<PostProcessProfile>();
		profile.AddSettings<DepthOfField>();
		profile.AddSettings<ChromaticAberration>();
		profile.AddSettings<Fog>();
		profile.AddSettings<Vignette>();
		profile.AddSettings<ColorGrading>();
		profile.AddSettings<Bloom>();
		profile.AddSettings<Grain>();
		cam.AddComponent<PostProcessVolume>().sharedProfile = profile;
		cam.AddComponent<PostprocessingControl>();

		GameObject managers = new GameObject("Managers");
		Globals globals = managers.AddComponent<Globals>();
		globals.solidLayers = LayerMask.GetMask("Default", "World");
		globals.solidLayersIncHookshot = LayerMask.GetMask("Default", "World", "Hookshot");
		globals.floorLayers = LayerMask.GetMask("Default", "World");
		globals.safeFloorLayers = LayerMask.GetMask("Default", "World");
		globals.waterLayers = LayerMask.GetMask("Water");
		globals.enemyLayers = LayerMask.GetMask("Enemy");
		globals.hittableLayers = LayerMask.GetMask("Default", "World", "Enemy");
		managers.AddComponent<BootupMark>();
		managers.AddComponent<GameSceneManager>();
		managers.AddComponent<Buttons>();
		managers.AddComponent<Inventory>();
		managers.AddComponent<PlayerEquipment>();
		managers.AddComponent<UI_Control>();

		GameObject database = new GameObject("ItemDatabase");
		foreach (string id in itemIds) {
			GameObject item = new GameObject(id);
			item.transform.SetParent(database.transform);
			item.AddComponent<InventoryItem>().id = id;
		}
		database.AddComponent<ItemDatabase>();

		player = new GameObject("Player");
		player.tag = "Player";
		player.AddComponent<Rigidbody>();
		player.AddComponent<CapsuleCollider>();
		new GameObject("Model").transform.SetParent(player.transform);
		player.transform.GetChild(0).gameObject.AddComponent<Animator>();
		player.AddComponent<GroundSensor>();
		player.AddComponent<PlayerInputControl>();
		player.AddComponent<PlayerMovementControl>();
		player.AddComponent<DamageablePlayer>();
		player.AddComponent<InputLock>();
		player.AddComponent<LadderClimber>();
		player.AddComponent<MovingPlatformRider>();
		player.AddComponent<DashPower>();
		player.AddComponent<WeaponControl>();
		player.AddComponent<WeaponOffhandControl>();
		player.AddComponent<PlayerGlobal>();

		GameObject console = new GameObject("GameConsole");
		GameObject log = new GameObject("Log");
		log.transform.SetParent(console.transform);
		new GameObject("Text").AddComponent<UnityEngine.UI.Text>().transform.SetParent(log.transform);
		log.AddComponent<GameConsoleLog>();
		GameConsole gameConsole = console.AddComponent<GameConsole>();
		gameConsole.messageReceiver = console;
		console.AddComponent<ConsoleCommands>();
	}
}
