// Save and load (GameSave, GameTimeTracker, HodLodDoorBackup); title screen and save slots (TitleScreen, SaveMenu, SaveSlot).
using System.IO;
using TheGameWithin;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SaveTests : GameTest {
	static string SaveFile(string name) {
		// Every save file the tests inspect lives in a SAVEDATA folder under dataPath.
		return Path.Combine(dataPath, "SAVEDATA", name);
	}

	[Fact]
	public void SavedStateComesBackFromTheFiles() {
		GameSave save = new GameSave("1");
		GameSave.currentSave = save;
		save.SetKeyState("door_a", true);
		save.SetKeyState("door_b", true);
		// door_b is set and then cleared, so the loaded save must report it locked: the last write
		// for a key is what is saved.
		save.SetKeyState("door_b", false);
		save.SetCountKey("max_hp", 6);
		Inventory.instance.AddItem("currency", 12);
		save.SetSpawnPoint("lvl_Forest", "door_3");
		LightNight.nightTime = true;
		EngineLoop.Step(30);
		// The time is read after 30 steps and before Save, so the loaded game time must equal it
		// exactly.
		float time = GameTimeTracker.instance.GetTime();
		Assert.True(time > 0.4f);
		save.Save();
		// Save writes a .json file alongside the .sav that LoadBinary reads back below.
		Assert.True(File.Exists(SaveFile("Save_1.json")));

		LightNight.nightTime = false;
		// Night and currency are reset before loading, so the checks that follow show these values
		// came back from the file.
		Inventory.instance.SetItemCount("currency", 0);
		GameSave loaded = new GameSave("1");
		GameSave.currentSave = loaded;
		Assert.True(loaded.LoadBinary(true));
		Assert.True(loaded.IsKeyUnlocked("door_a"));
		Assert.False(loaded.IsKeyUnlocked("door_b"));
		Assert.Equal(6, loaded.GetCountKey("max_hp"));
		Assert.Equal(12, Inventory.instance.GetItemCount("currency"));
		Assert.Equal("lvl_Forest", loaded.GetSpawnScene());
		Assert.Equal("door_3", loaded.GetSpawnID());
		Assert.Equal("sword", loaded.GetWeaponId());
		// Neither sword nor arrow was set in this test, yet both come back from the file.
		Assert.Equal("arrow", loaded.GetArrowId());
		Assert.Equal(time, loaded.GetGameTime());
		Assert.True(LightNight.nightTime);
		LightNight.nightTime = false;
		loaded.LoadSpawnPoint();
		// After LoadSpawnPoint the static LevelSpawn.currentSpawnID holds the saved door id.
		Assert.Equal("door_3", LevelSpawn.currentSpawnID);

		GameSave json = new GameSave("1");
		json.LoadJSON(false);
		// LoadJSON reports its result through IsLoaded rather than a return value. This copy holds
		// the same key, scene and time as the binary file.
		Assert.True(json.IsLoaded());
		Assert.True(json.IsKeyUnlocked("door_a"));
		Assert.Equal("lvl_Forest", json.GetSpawnScene());
		Assert.Equal(time, json.GetGameTime());
	}

	[Fact]
	public void ASaveWithoutThePlayersEquipmentKeepsTheLoadedWeaponAndArrows() {
		new GameSave("5").Save();
		GameSave loaded = new GameSave("5");
		Assert.True(loaded.LoadBinary(false));
		// Destroy takes effect at the end of the frame, so a step is run before saving without a
		// PlayerEquipment instance.
		Object.Destroy(PlayerEquipment.instance);
		EngineLoop.Step(1);
		loaded.Save();

		GameSave again = new GameSave("5");
		Assert.True(again.LoadBinary(false));
		Assert.Equal("sword", again.GetWeaponId());
		// The weapon and arrow ids read from the first file survive the second save made without
		// equipment.
		Assert.Equal("arrow", again.GetArrowId());
	}

	[Fact]
	public void BackupsRotateAfterTwentyOne() {
		GameSave save = new GameSave("2");
		for (int i = 0; i < 21; i++) save.Save();
		// After 21 saves there are 21 files matching Save_2_backup*.sav.
		Assert.Equal(21, Directory.GetFiles(Path.Combine(dataPath, "SAVEDATA"), "Save_2_backup*.sav").Length);
		save.SetKeyState("late_key", true);
		save.Save();
		// One more save keeps the count at 21, so the set of backups rotates rather than grows.
		Assert.Equal(21, Directory.GetFiles(Path.Combine(dataPath, "SAVEDATA"), "Save_2_backup*.sav").Length);
		// Backup ids are the slot id plus _backup and an index. Following the Save_{id} naming
		// seen in the other tests, this reads Save_2_backup0.sav.
		GameSave backup0 = new GameSave("2_backup0");
		Assert.True(backup0.LoadBinary(false));
		Assert.True(backup0.IsKeyUnlocked("late_key"));
		GameSave backup1 = new GameSave("2_backup1");
		Assert.True(backup1.LoadBinary(false));
		// backup0 holds the newest save, the one with late_key, and backup1 holds the one before
		// it. Each save therefore pushes the older backups up by one index.
		Assert.False(backup1.IsKeyUnlocked("late_key"));
	}

	[Fact]
	public void BrokenMissingAndErasedFilesFailTheLoad() {
		GameSave save = new GameSave("3");
		save.SetKeyState("door_a", true);
		save.SetSpawnPoint("lvl_Forest", "door_3");
		save.Save();

		File.WriteAllText(SaveFile("Save_3.sav"), "not a save");
		GameSave broken = new GameSave("3");
		Assert.False(broken.LoadBinary(false));
		Assert.False(broken.IsKeyUnlocked("door_a"));
		// When LoadBinary fails on the garbled .sav, the save keeps its defaults: door_a is
		// locked, and the spawn scene is lvl_HallOfDoors.
		Assert.Equal("lvl_HallOfDoors", broken.GetSpawnScene());

		File.WriteAllText(SaveFile("Save_3.json"), "{ broken");
		GameSave brokenJson = new GameSave("3");
		brokenJson.LoadJSON(false);
		// A malformed .json likewise leaves IsLoaded false.
		Assert.False(brokenJson.IsLoaded());

		// This save rewrites valid files first, so Erase acts on files that exist.
		save.Save();
		save.Erase();
		Assert.False(File.Exists(SaveFile("Save_3.sav")));
		GameSave erased = new GameSave("3");
		erased.Load(false);
		// Once the .sav is erased, Load finds nothing, and IsLoaded stays false.
		Assert.False(erased.IsLoaded());
	}

	[Fact]
	public void AFailedWriteGoesToTheErrorFile() {
		// A directory created at the .sav path makes writing that path as a file throw.
		Directory.CreateDirectory(SaveFile("Save_4.sav"));
		GameSave save = new GameSave("4");
		save.SetKeyState("door_a", true);
		save.SaveBinary();
		Assert.Contains("saving", File.ReadAllText(Path.Combine(dataPath, "Save_Error.txt")));
		// The failure is logged to Save_Error.txt directly under dataPath, in text containing
		// "saving", and no backup0 is made for the failed write.
		Assert.False(File.Exists(SaveFile("Save_4_backup0.sav")));
	}

	[Fact]
	public void GameTimeStopsWithTimeScaleAndTheDoorBackupUnlocks() {
		GameTimeTracker.instance.SetTime(100f);
		Time.timeScale = 0f;
		EngineLoop.Step(10);
		// With timeScale 0, ten steps leave the time at exactly 100, so the tracker counts scaled
		// time; at timeScale 1 it moves on again.
		Assert.Equal(100f, GameTimeTracker.instance.GetTime());
		Time.timeScale = 1f;
		EngineLoop.Step(10);
		Assert.True(GameTimeTracker.instance.GetTime() > 100f);

		GameSave save = new GameSave("5");
		GameSave.currentSave = save;
		new GameObject("Backup").AddComponent<HodLodDoorBackup>();
		Assert.False(save.IsKeyUnlocked("sdoor_LoDfinal"));
		save.SetKeyState("deathfreed_cutscene_watched", true);
		new GameObject("Backup").AddComponent<HodLodDoorBackup>();
		// No step runs between AddComponent and each check, so the backup acts as soon as it is
		// added. The first one, added before deathfreed_cutscene_watched is set, leaves
		// sdoor_LoDfinal locked; the second one unlocks it.
		Assert.True(save.IsKeyUnlocked("sdoor_LoDfinal"));
		GameSave reread = new GameSave("5");
		Assert.True(reread.LoadBinary(false));
		// A fresh read of slot 5 sees the unlock, although this test never calls Save itself.
		Assert.True(reread.IsKeyUnlocked("sdoor_LoDfinal"));
	}
}

public class TitleTests : GameTest {
	TitleScreen title;
	SaveMenu saveMenu;
	/// <summary>
	/// All three fields are set by BuildTitle. slots holds the SaveSlot on each of the two slot
	/// buttons, in the same order as saveMenu.slots.
	/// </summary>
	SaveSlot[] slots = new SaveSlot[2];

	static T Make<T>(string name, Transform parent) where T : Component {
		return SettingsTests.Make<T>(name, parent);
	}

	static void Transition(UIObject target, float time = 0.1f) {
		UITransition t = target.gameObject.AddComponent<UITransition>();
		// Menus open and close in 0.1 s by default, well within the 0.3 s the tests wait after
		// opening one.
		t.closeTime = t.openTime = time;
	}

	static void Press(KeyCode key) {
		Input.SetKey(key, true);
		// Each press is three steps down and three up, so consecutive calls register as separate
		// presses rather than one long hold.
		EngineLoop.Step(3);
		Input.SetKey(key, false);
		EngineLoop.Step(3);
	}

	// The title scene: three actions (start, options, quit), the save menu with two slots, the options panel.
	void BuildTitle() {
		GameObject canvas = new GameObject("Canvas");
		// The canvas stays inactive while everything under it is built and wired. It is switched
		// on at the end, so every component starts with its fields already set.
		canvas.SetActive(false);
		title = Make<TitleScreen>("Title", canvas.transform);
		Transition(title);
		title.gameObject.SetActive(true);
		title.actions = new UIAction[3];
		for (int i = 0; i < 3; i++) {
			title.actions[i] = Make<UIAction>("Action" + i, title.transform);
			title.actions[i].masterBasic = title;
			title.actions[i].gameObject.SetActive(true);
		}
		title.optionsMenu = SettingsTests.OptionsMenu(canvas.transform);
		title.optionsPanel = Make<UIMenuController>("OptionsPanel", canvas.transform);
		title.optionsPanel.menus = new UIObject[] { title.optionsMenu };
		title.optionsPanel.tabs = new UITab[0];
		title.promptExitGame = SettingsTests.Prompt("exit_game", title, canvas.transform);

		saveMenu = title.saveMenu = Make<SaveMenu>("SaveMenu", canvas.transform);
		Transition(saveMenu);
		saveMenu.slots = new UIButton[2];
		for (int i = 0; i < 2; i++) {
			UIOption button = Make<UIOption>("Slot" + i, saveMenu.transform);
			button.masterBasic = saveMenu;
			SaveSlot slot = slots[i] = button.gameObject.AddComponent<SaveSlot>();
			// Slot i reads save id i + 1, so the first slot shows save "1" and the second shows
			// save "2".
			slot.saveId = (i + 1).ToString();
			// Node captures the button declared inside this iteration, so each slot's nodes go
			// under its own button.
			GameObject Node(string name) {
				GameObject g = new GameObject(name);
				g.transform.SetParent(button.transform);
				return g;
			}
			slot.inactiveContent = Node("Empty");
			slot.activeContent = Node("Content");
			slot.gamePercent = Node("Percent").AddComponent<TextMeshProUGUI>();
			slot.gameTime = Node("Time").AddComponent<TextMeshProUGUI>();
			slot.hpNodes = new[] { Node("hp"), Node("hp"), Node("hp"), Node("hp"), Node("hp"), Node("hp") };
			// Six hp and six ap nodes per slot: with max_hp 5 saved, the test expects node 4 shown
			// and node 5 hidden.
			slot.apNodes = new[] { Node("ap"), Node("ap"), Node("ap"), Node("ap"), Node("ap"), Node("ap") };
			slot.iconArrows = Node("a"); slot.iconArrowsUp = Node("a+");
			slot.iconFire = Node("f"); slot.iconFireUp = Node("f+");
			slot.iconBombs = Node("b"); slot.iconBombsUp = Node("b+");
			slot.iconHookshot = Node("h"); slot.iconHookshotUp = Node("h+");
			slot.borders = new Image[0];
			// The single contributor, door_a with count 1 and weight 50, is what the test expects
			// to show as 50% for a save with door_a unlocked.
			slot.stats = new[] { new SaveSlot.PercentContributor { id = "door_a", count = 1, weight = 50 } };
			saveMenu.slots[i] = button;
			button.gameObject.SetActive(true);
		}
		saveMenu.selectedOptions = new UIButton[2];
		for (int i = 0; i < 2; i++) {
			UIOption option = Make<UIOption>("Option" + i, saveMenu.transform);
			option.masterBasic = saveMenu;
			option.gameObject.SetActive(true);
			// These are the two choices after picking a slot. Space takes the first (continue),
			// and S then Space takes the second (delete).
			saveMenu.selectedOptions[i] = option;
		}
		saveMenu.subMenu = new GameObject("SubMenu");
		saveMenu.subMenu.transform.SetParent(saveMenu.transform);
		saveMenu.subMenuTrans = saveMenu.subMenu.AddComponent<UITransition>();
		saveMenu.subMenuTrans.closeTime = 0.1f;
		saveMenu.promptDeleteGame = SettingsTests.Prompt("delete_game", saveMenu, canvas.transform);
		UISelectionCursor cursor = saveMenu.cursor = Make<UISelectionCursor>("Cursor", saveMenu.transform);
		cursor.leftCursor = new GameObject("L").AddComponent<RectTransform>();
		cursor.rightCursor = new GameObject("R").AddComponent<RectTransform>();
		// The cursor gets left and right markers of fixed width.
		cursor.fixedWidth = true;
		canvas.SetActive(true);
		EngineLoop.Step(2);
	}

	static void SaveTo(string id, string scene, string door) {
		GameSave save = new GameSave(id);
		save.SetKeyState("door_a", true);
		save.SetCountKey("max_hp", 5);
		save.SetSpawnPoint(scene, door);
		// 3725 s is 1 h, 2 min and 5 s, the 01:02:05 that the slot must display.
		GameTimeTracker.instance.SetTime(3725f);
		save.Save();
	}

	[Fact]
	public void ContinueLoadsTheSavesSceneAndNewGameStartsOver() {
		SaveTo("1", "lvl_Forest", "door_3");
		BuildTitle();
		Press(KeyCode.Space);                 // start game: the save menu opens
		EngineLoop.RunFor(0.3f);
		Assert.True(saveMenu.gameObject.activeSelf);
		Assert.True(slots[0].activeContent.activeSelf);
		Assert.Equal("01:02:05", slots[0].gameTime.text);
		Assert.Equal("50%", slots[0].gamePercent.text);
		Assert.True(slots[0].hpNodes[4].activeSelf);
		Assert.False(slots[0].hpNodes[5].activeSelf);
		Assert.True(slots[1].inactiveContent.activeSelf);
		Assert.False(slots[1].activeContent.activeSelf);
		// The tracker is reset to 0 before continuing, so a time of at least 3725 afterwards can
		// only come from the loaded save.
		GameTimeTracker.instance.SetTime(0f);
		Press(KeyCode.Space);                 // slot 1
		Press(KeyCode.Space);                 // continue
		EngineLoop.RunFor(3f);
		Assert.Equal("lvl_Forest", SceneManager.GetActiveScene().name);
		Assert.Equal("door_3", LevelSpawn.currentSpawnID);
		Assert.Equal("1", GameSave.currentSave.saveId);
		Assert.True(GameSave.GetSaveData().IsKeyUnlocked("door_a"));
		Assert.True(GameTimeTracker.instance.GetTime() >= 3725f);
	}

	[Fact]
	public void AnEmptySlotStartsANewGameInTheFirstScene() {
		BuildTitle();
		Press(KeyCode.Space);
		EngineLoop.RunFor(0.3f);
		Press(KeyCode.S);                     // slot 2
		Press(KeyCode.Space);
		Press(KeyCode.Space);
		EngineLoop.RunFor(3f);
		Assert.Equal("lvl_HallOfDoors", SceneManager.GetActiveScene().name);
		Assert.Equal("2", GameSave.currentSave.saveId);
		Assert.False(GameSave.GetSaveData().IsKeyUnlocked("door_a"));
	}

	[Fact]
	public void DeleteEmptiesTheSlot() {
		SaveTo("1", "lvl_Forest", "door_3");
		BuildTitle();
		Press(KeyCode.Space);
		EngineLoop.RunFor(0.3f);
		Press(KeyCode.Space);                 // slot 1
		Press(KeyCode.S);                     // delete
		Press(KeyCode.Space);
		// The delete prompt has to be open before the yes press, hence the wait.
		EngineLoop.RunFor(0.3f);
		Assert.True(saveMenu.promptDeleteGame.gameObject.activeSelf);
		Press(KeyCode.Space);                 // yes
		Assert.False(File.Exists(Path.Combine(dataPath, "SAVEDATA", "Save_1.sav")));
		Assert.True(slots[0].inactiveContent.activeSelf);
		Assert.False(slots[0].activeContent.activeSelf);
		// Deleting empties the slot's files and display but starts no game, so the scene is still
		// _BOOT.
		Assert.Equal("_BOOT", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void QuitQuits() {
		BuildTitle();
		Press(KeyCode.S);
		Press(KeyCode.S);
		// Two S presses move from start past options to quit, and Space picks it.
		Press(KeyCode.Space);
		EngineLoop.RunFor(0.3f);
		Assert.True(EngineLoop.quitRequested);
	}
}
