// The start program; the developer console (GameConsole, ConsoleCommands, GameConsoleLog, ConsoleController).
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tests of the start program and of the config save made on quit.
/// </summary>
public class StartTests : GameTest {
	[Fact]
	public void StartProgramBootsRunsTypedLinesAndSavesConfigOnQuit() {
		// A fresh engine loop, so Program.Main boots everything itself.
		EngineLoop.Reset();
		string config = Path.Combine(dataPath, "config.xml");
		StringWriter output = new StringWriter();
		TextWriter oldOut = Console.Out;
		TextReader oldIn = Console.In;
		Console.SetOut(output);
		// Typed input: a command, an empty line, a second command and a line naming an object that
		// doesn't exist; when it is used up the run ends, logging the quit and then the config
		// save.
		Console.SetIn(new StringReader("AddSouls(7)\n\nUnlockKey(door_a)\nfoo.bar(1)\n"));
		try {
			Program.Main(new string[0]);
		} finally {
			// Restored in finally, so a failing Main can't leave later tests on the redirected
			// console.
			Console.SetOut(oldOut);
			Console.SetIn(oldIn);
		}
		string log = output.ToString();

		Assert.Contains("DevTest Load config file: " + config, log);
		Assert.NotNull(Globals.instance);
		Assert.NotNull(PlayerGlobal.instance);
		Assert.Equal("sword", PlayerEquipment.instance.GetRightHandWeapon().id);
		Assert.Equal("arrow", PlayerEquipment.instance.GetLeftHandWeapon().id);
		Assert.True(GameTimeTracker.instance.GetTime() > 0f);
		Assert.Equal(7, Inventory.instance.GetItem("currency").stackCount);
		Assert.True(GameSave.GetSaveData().IsKeyUnlocked("door_a"));
		// Each typed line is echoed after "> "; carriage returns are removed so the check holds on
		// either line ending.
		Assert.Contains("> AddSouls(7)\n", log.Replace("\r", ""));
		Assert.Contains("> Object [foo] doesn't exist!", log);
		Assert.DoesNotContain("Exception", log);
		Assert.True(log.IndexOf("Quit game...") < log.IndexOf("Save file: " + config));
		Assert.True(File.Exists(config));
	}

	[Fact]
	public void QuittingSavesTheConfigHeldInMemory() {
		// 2 is saved by Quit and then replaced in memory by 4; Load brings back 2, so the quit
		// wrote what memory held and Load replaces memory.
		GameConfig.gameConfig.musicVolume = 2;
		EngineLoop.Quit();
		GameConfig.gameConfig.musicVolume = 4;
		GameConfig.Load();
		Assert.Equal(2, GameConfig.GetInt("music"));
	}
}

/// <summary>
/// Tests of console commands, the console log, the console and key viewer keys, noclip and the
/// console button grid.
/// </summary>
public class ConsoleTests : GameTest {
	/// <summary>
	/// Unlike the settings helper, this sets the key only, and release is a separate call, so a key
	/// can stay held across calls.
	/// </summary>
	static void Press(KeyCode key, bool down = true) {
		Input.SetKey(key, down);
		EngineLoop.Step(3);
	}

	static int Count(string id) {
		return Inventory.instance.GetItem(id).stackCount;
	}

	[Fact]
	public void CommandsChangeTheRunningGame() {
		// The night flag is remembered and put back at the end, since the command flips it.
		bool night = LightNight.nightTime;
		GameConsole.EnterText("AddSouls(5)");
		GameConsole.EnterText("AddItem(upgrade_sword)");
		GameConsole.EnterText("UnlockKey(door_a)");
		GameConsole.EnterText("ToggleGodMode()");
		GameConsole.EnterText("ToggleNightMode()");
		GameConsole.EnterText("printCoords(Player)");
		GameConsole.EnterText("print(Player.DamageablePlayer.maxHealth)");
		EngineLoop.Step(3);

		Assert.Equal(5, Count("currency"));
		Assert.Equal(1, Count("upgrade_sword"));
		Assert.True(GameSave.GetSaveData().IsKeyUnlocked("door_a"));
		Assert.True(player.GetComponent<DamageablePlayer>().IsInvul());
		Assert.NotEqual(night, LightNight.nightTime);
		// GetInput(0) holds the maxHealth printed by the last command and GetInput(2) the
		// printCoords output; with false, index 0 returns AddSouls(5), the first line typed here.
		Assert.StartsWith("Coords: ", GameConsoleLog.GetInput(2));
		Assert.Equal(player.GetComponent<DamageablePlayer>().maxHealth.ToString(), GameConsoleLog.GetInput(0));
		Assert.Equal("AddSouls(5)", GameConsoleLog.GetInput(0, false));
		// The console's text shows each typed line as " > command" followed by a newline.
		Assert.Contains(" > UnlockKey(door_a)\n", GameConsole.instance.child.GetComponentInChildren<Text>(true).text);
		LightNight.nightTime = night;
	}

	[Fact]
	public void HealStatsUIAndBigDamage() {
		Damageable dmg = player.GetComponent<DamageablePlayer>();
		// Health 4 at full, one damage leaves 3 and fullHeal brings it back to 4.
		dmg.maxHealth = 4;
		dmg.HealToFull();
		EngineLoop.Step(60);
		dmg.ReceiveDamage(1, 0, Vector3.zero, Vector3.zero);
		Assert.Equal(3, dmg.GetCurrentHealth());
		GameConsole.EnterText("fullHeal()");
		Assert.Equal(4, dmg.GetCurrentHealth());

		// Down at 0 stays 0; six ups from 0 stop at 5, and one down gives 4.
		GameConsole.EnterText("StatDown(stat_melee)");
		Assert.Equal(0, Count("stat_melee"));
		for (int i = 0; i < 6; i++) GameConsole.EnterText("StatUp(stat_melee)");
		Assert.Equal(5, Count("stat_melee"));
		GameConsole.EnterText("StatDown(stat_melee)");
		Assert.Equal(4, Count("stat_melee"));
		// Taken down to 0, the stat stays listed and goes up again.
		for (int i = 0; i < 4; i++) GameConsole.EnterText("StatDown(stat_melee)");
		GameConsole.EnterText("StatUp(stat_melee)");
		Assert.Equal(1, Count("stat_melee"));

		GameConsole.EnterText("ToggleUI()");
		Assert.True(UI_Control.instance.IsHiddenDebug());
		Assert.False(Cursor.visible);

		// Big DPS sets plunging damage to 20 times the melee modifier; toggling again returns the
		// earlier value.
		float before = player.GetComponent<WeaponControl>().GetPlungingDamage();
		GameConsole.EnterText("ToggleBigDPS()");
		Assert.Equal(20f * Inventory.GetMeleeDamageModifier(), player.GetComponent<WeaponControl>().GetPlungingDamage());
		GameConsole.EnterText("ToggleBigDPS()");
		Assert.Equal(before, player.GetComponent<WeaponControl>().GetPlungingDamage());
	}

	[Fact]
	public void SaveLoadAndScenesFromTheConsole() {
		GameConsole.EnterText("UnlockKey(door_a)");
		GameConsole.EnterText("Save()");
		// Cleared in memory after the save, so only Load can bring it back.
		GameSave.GetSaveData().SetKeyState("door_a", false);
		GameConsole.EnterText("Load()");
		Assert.True(GameSave.GetSaveData().IsKeyUnlocked("door_a"));

		// The scene is entered through the "_debug" door and the console survives the change.
		GameConsole.EnterText("loadScene(lvl_Test)");
		EngineLoop.RunFor(1.5f);
		Assert.Equal("lvl_Test", SceneManager.GetActiveScene().name);
		Assert.Equal("_debug", DoorTrigger.currentTargetDoor);
		Assert.NotNull(GameConsole.instance);

		GameSave.GetSaveData().SetSpawnPoint("lvl_Spawn", "door_1");
		// Half a second in, the old scene is still active; a second later the saved spawn scene is
		// loaded at door_1.
		GameConsole.EnterText("RestartGame()");
		EngineLoop.RunFor(0.5f);
		Assert.Equal("lvl_Test", SceneManager.GetActiveScene().name);
		EngineLoop.RunFor(1f);
		Assert.Equal("lvl_Spawn", SceneManager.GetActiveScene().name);
		Assert.Equal("door_1", LevelSpawn.currentSpawnID);
	}

	[Fact]
	public void MissingObjectsAndShortPathsOnlyLog() {
		// A path to a missing object only logs; a path through an existing object runs, taking 5
		// souls down to 3.
		GameConsole.EnterText("Nobody.AddSouls(5)");
		Assert.Equal("Object [Nobody] doesn't exist!", GameConsoleLog.GetInput(0));
		GameConsole.EnterText("AddSouls(5)");
		GameConsole.EnterText("Managers.ConsumeSouls(2)");
		Assert.Equal(3, Count("currency"));
		// A component print, printCoords on a missing object and a line without brackets add
		// exactly three log lines.
		int lines = GameConsoleLog.MaxInputLines();
		GameConsole.EnterText("print(Player.DamageablePlayer)");
		GameConsole.EnterText("printCoords(Nobody)");
		GameConsole.EnterText("no brackets");
		Assert.Equal(lines + 3, GameConsoleLog.MaxInputLines());
	}

	[Fact]
	public void ALogTakesLinesFromWhenItWakes() {
		// A line logged before the new log's Start still shows up two frames later.
		new GameObject("Log").AddComponent<GameConsoleLog>();
		GameConsole.Log("logged before the log's Start");
		EngineLoop.Step(2);
		Assert.Equal("logged before the log's Start", GameConsoleLog.GetInput(0));
	}

	[Fact]
	public void KeysToggleConsoleAndKeyViewer() {
		GameConsole console = GameConsole.instance;
		// A new save with door_a unlocked, shown in the key viewer as "door_a | ".
		GameSave.CreateNewSave().SetKeyState("door_a", true);
		Press(KeyCode.Alpha8);
		Assert.True(console.show);
		Assert.True(console.child.activeSelf);
		Assert.True(player.GetComponent<PlayerInputControl>().IsPaused());
		// Pressing 8 again while it is still held leaves the console open; it closes only after a
		// release and a new press.
		Press(KeyCode.Alpha8);
		Assert.True(console.show);
		Press(KeyCode.Alpha8, false);
		Press(KeyCode.Alpha8);
		Assert.False(console.show);
		Assert.False(console.child.activeSelf);
		Assert.False(player.GetComponent<PlayerInputControl>().IsPaused());

		Press(KeyCode.L);
		Assert.True(console.show2);
		Assert.True(console.keyScreen.activeSelf);
		Assert.Equal("door_a | ", console.keyText.text);
		Press(KeyCode.L, false);
		Press(KeyCode.L);
		Assert.False(console.keyScreen.activeSelf);
	}

	[Fact]
	public void NoClipMovesThePlayerAndLandsOnlyOnAFloor() {
		// A press and release of 7 enters noclip and hides the player; D then moves it more than 1
		// unit along x.
		Press(KeyCode.Alpha7);
		Press(KeyCode.Alpha7, false);
		Assert.False(player.activeSelf);
		Vector3 start = player.transform.position;
		Press(KeyCode.D);
		Press(KeyCode.D, false);
		Assert.True(player.transform.position.x > start.x + 1f);

		// Looking up there is no floor to land on; looking down there is the scene's ground.
		Camera cam = Camera.main;
		// Looking up, 7 finds no floor and the player stays hidden; looking down it lands on the
		// ground at y 0.
		cam.transform.localRotation = Quaternion.LookRotation(Vector3.up);
		Press(KeyCode.Alpha7);
		Press(KeyCode.Alpha7, false);
		Assert.False(player.activeSelf);

		cam.transform.localRotation = Quaternion.LookRotation(Vector3.down);
		Press(KeyCode.Alpha7);
		Press(KeyCode.Alpha7, false);
		Assert.True(player.activeSelf);
		Assert.Equal(0f, player.transform.position.y, 2);
	}

	[Fact]
	public void ConsoleControllerMovesBetweenItsButtons() {
		GameObject g = new GameObject("ConsoleController");
		ConsoleController control = g.AddComponent<ConsoleController>();
		control.selector = new GameObject("Selector");
		Button[] MakeColumn(float x, int n) {
			Button[] col = new Button[n];
			for (int i = 0; i < n; i++) {
				col[i] = new GameObject("B" + x + i).AddComponent<Button>();
				col[i].transform.position = new Vector3(x, -i, 0);
			}
			return col;
		}
		control.column1 = MakeColumn(0, 2);
		control.column2 = MakeColumn(1, 1);
		// Column 1 has two buttons at x 0, column 2 one button at x 1, and columns 3 to 6 share
		// one array of three at x 2; every button sits at y = -row.
		control.column3 = control.column4 = control.column5 = control.column6 = MakeColumn(2, 3);
		int clicks = 0;
		control.column1[1].onClick.AddListener(() => clicks++);

		Press(KeyCode.S);
		Assert.Equal(new Vector3(0, -1, 0), control.selector.transform.position);
		// A second S while S is still held leaves the selector on row 1, the last row of column 1.
		Press(KeyCode.S);
		Assert.Equal(new Vector3(0, -1, 0), control.selector.transform.position);
		Press(KeyCode.S, false);
		Press(KeyCode.Space);
		Assert.Equal(1, clicks);
		Press(KeyCode.Space, false);
		// Column 2 has only row 0, so moving right from row 1 lands there, and W at row 0 stays
		// put.
		Press(KeyCode.D);
		Assert.Equal(new Vector3(1, 0, 0), control.selector.transform.position);
		Press(KeyCode.D, false);
		Press(KeyCode.W);
		Assert.Equal(new Vector3(1, 0, 0), control.selector.transform.position);
		Press(KeyCode.W, false);
		Press(KeyCode.A);
		Press(KeyCode.A, false);
		// Two left presses from column 2 go past column 1 and end on a column at x 2, one of the
		// shared columns 3 to 6.
		Press(KeyCode.A);
		Assert.Equal(new Vector3(2, 0, 0), control.selector.transform.position);
	}
}
