// J3: save and load (GameSave, GameTimeTracker, HodLodDoorBackup); J4: title screen and save slots (TitleScreen, SaveMenu, SaveSlot).
using System.IO;
using TheGameWithin;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SaveTests : GameTest {
	static string SaveFile(string name) {
		return Path.Combine(dataPath, "SAVEDATA", name);
	}

	[Fact]
	public void SavedStateComesBackFromTheFiles() {
		GameSave save = new GameSave("1");
		GameSave.currentSave = save;
		save.SetKeyState("door_a", true);
		save.SetKeyState("door_b", true);
		save.SetKeyState("door_b", false);
		save.SetCountKey("max_hp", 6);
		Inventory.instance.AddItem("currency", 12);
		save.SetSpawnPoint("lvl_Forest", "door_3");
		LightNight.nightTime = true;
		EngineLoop.Step(30);
		float time = GameTimeTracker.instance.GetTime();
		Assert.True(time > 0.4f);
		save.Save();
		Assert.True(File.Exists(SaveFile("Save_1.json")));

		LightNight.nightTime = false;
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
		Assert.Equal("arrow", loaded.GetArrowId());
		Assert.Equal(time, loaded.GetGameTime());
		Assert.True(LightNight.nightTime);
		loaded.LoadSpawnPoint();
		Assert.Equal("door_3", LevelSpawn.currentSpawnID);

		GameSave json = new GameSave("1");
		json.LoadJSON(false);
		Assert.True(json.IsLoaded());
		Assert.True(json.IsKeyUnlocked("door_a"));
		Assert.Equal("lvl_Forest", json.GetSpawnScene());
		Assert.Equal(time, json.GetGameTime());
	}

	[Fact]
	public void BackupsRotateAfterTwentyOne() {
		GameSave save = new GameSave("2");
		for (int i = 0; i < 21; i++) save.Save();
		Assert.Equal(21, Directory.GetFiles(Path.Combine(dataPath, "SAVEDATA"), "Save_2_backup*.sav").Length);
		save.SetKeyState("late_key", true);
		save.Save();
		Assert.Equal(21, Directory.GetFiles(Path.Combine(dataPath, "SAVEDATA"), "Save_2_backup*.sav").Length);
		GameSave backup0 = new GameSave("2_backup0");
		Assert.True(backup0.LoadBinary(false));
		Assert.True(backup0.IsKeyUnlocked("late_key"));
		GameSave backup1 = new GameSave("2_backup1");
		Assert.True(backup1.LoadBinary(false));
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
		Assert.Equal("lvl_HallOfDoors", broken.GetSpawnScene());

		File.WriteAllText(SaveFile("Save_3.json"), "{ broken");
		GameSave brokenJson = new GameSave("3");
		brokenJson.LoadJSON(false);
		Assert.False(brokenJson.IsLoaded());

		save.Save();
		save.Erase();
		Assert.False(File.Exists(SaveFile("Save_3.sav")));
		GameSave erased = new GameSave("3");
		erased.Load(false);
		Assert.False(erased.IsLoaded());
	}

	[Fact]
	public void AFailedWriteGoesToTheErrorFile() {
		Directory.CreateDirectory(SaveFile("Save_4.sav"));
		GameSave save = new GameSave("4");
		save.SetKeyState("door_a", true);
		save.SaveBinary();
		Assert.Contains("saving", File.ReadAllText(Path.Combine(dataPath, "Save_Error.txt")));
		Assert.False(File.Exists(SaveFile("Save_4_backup0.sav")));
	}

	[Fact]
	public void GameTimeStopsWithTimeScaleAndTheDoorBackupUnlocks() {
		GameTimeTracker.instance.SetTime(100f);
		Time.timeScale = 0f;
		EngineLoop.Step(10);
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
		Assert.True(save.IsKeyUnlocked("sdoor_LoDfinal"));
		GameSave reread = new GameSave("5");
		Assert.True(reread.LoadBinary(false));
		Assert.True(reread.IsKeyUnlocked("sdoor_LoDfinal"));
	}
}
