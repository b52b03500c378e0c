// J17 scenes, doors and rooms: a door loads its scene with the fade and the player appears at the matching door.
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SceneTests : GameTest {
	public SceneTests() {
		GameSave.CreateNewSave();
		DoorTrigger.currentTargetDoor = "";
		LevelSpawn.currentSpawnID = "";
	}

	// A door as a scene holds it: a trigger with its spawn point as first child.
	static DoorTrigger MakeDoor(string id, Vector3 pos, string scene = "", string target = "") {
		GameObject g = new GameObject("Door_" + id);
		g.SetActive(false);
		g.transform.position = pos;
		g.AddComponent<BoxCollider>().isTrigger = true;
		GameObject spawn = new GameObject("Spawn");
		spawn.transform.SetParent(g.transform);
		spawn.transform.localPosition = new Vector3(0f, 0f, 3f);
		DoorTrigger door = g.AddComponent<DoorTrigger>();
		door.doorId = id;
		door.sceneToLoad = scene;
		door.targetDoor = target;
		g.SetActive(true);
		return door;
	}

	[Fact]
	public void DoorLoadsItsSceneWithFadeAndPlacesPlayerAtMatchingDoor() {
		MakeDoor("town_exit", new Vector3(50f, 1f, 0f), "lvl_Forest", "forest_entry");
		GameRoom town = MakeRoom("Town", new Vector3(0f, -50f, 0f));
		EngineLoop.Step(2);
		player.transform.position = new Vector3(50f, 0f, 0f);
		EngineLoop.Step(2);
		Assert.True(player.GetComponent<PlayerInputControl>().IsPaused());
		Assert.True(ScreenFade.instance.IsFadingOut());
		Assert.Equal("_BOOT", GameSceneManager.GetCurrentSceneName());

		EngineLoop.RunFor(0.7f);
		Assert.Equal("lvl_Forest", GameSceneManager.GetCurrentSceneName());
		Assert.DoesNotContain(town, GameRoomManager.roomList);
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "SAVEDATA/Save_.sav")));

		// The new scene's objects wake as the engine loads them.
		MakeDoor("forest_back", new Vector3(-20f, 0f, 0f), "lvl_Town", "town_exit");
		DoorTrigger entry = MakeDoor("forest_entry", new Vector3(200f, 0f, 10f), "lvl_Town", "town_exit");
		Assert.Equal(new Vector3(200f, 0f, 13f), player.transform.position);
		Assert.True(DoorTrigger.spawnedAtDoor);
		Assert.Equal("", DoorTrigger.currentTargetDoor);
		EngineLoop.Step(3);
		Assert.True(ScreenFade.instance.IsFadingIn());
	}

	// A shortcut door with the parts its prefab holds.
	static ShortcutDoor MakeShortcutDoor(string keyId, Vector3 pos) {
		GameObject g = new GameObject("Shortcut_" + keyId);
		g.SetActive(false);
		g.transform.position = pos;
		g.AddComponent<Animator>();
		ShortcutDoor door = g.AddComponent<ShortcutDoor>();
		door.keyId = keyId;
		door.stopCollider = g.AddComponent<BoxCollider>();
		door.keyholeMesh = new GameObject("Keyhole").AddComponent<MeshRenderer>();
		door.unlockPrompt = new GameObject("UnlockPrompt").AddComponent<ButtonPromptArea>();
		door.openPrompt = new GameObject("OpenPrompt").AddComponent<ButtonPromptArea>();
		door.shadowCaster = new GameObject("Shadow");
		door.shadowCasterBlocker = new GameObject("ShadowBlocker");
		door.playerWalkEmerge = door.transform;
		foreach (Component c in new Component[] { door.keyholeMesh, door.unlockPrompt, door.openPrompt, door.shadowCaster.transform, door.shadowCasterBlocker.transform }) {
			c.transform.SetParent(g.transform, false);
		}
		g.SetActive(true);
		return door;
	}

	[Fact]
	public void ShortcutDoorSavesTheSpawnAndRespawnPlacesPlayerThere() {
		SceneManager.LoadScene("lvl_Hub");
		EngineLoop.Step(2);
		ShortcutDoor door = MakeShortcutDoor("sdoor_hub", new Vector3(60f, 0f, 0f));
		EngineLoop.Step(2);
		Assert.False(door.IsUnlocked());

		door.Trigger();
		GameSave save = GameSave.GetSaveData();
		Assert.True(door.IsUnlocked());
		Assert.True(save.IsKeyUnlocked("sdoor_hub"));
		Assert.Equal("lvl_Hub", save.GetSpawnScene());
		Assert.Equal("sdoor_hub", save.GetSpawnID());

		// Elsewhere the player dies; the respawn goes back to the door's scene.
		SceneManager.LoadScene("lvl_Swamp");
		EngineLoop.Step(2);
		player.transform.position = new Vector3(-40f, 0f, 0f);
		GameSceneManager.instance.Respawn();
		EngineLoop.Step(3);
		Assert.Equal("lvl_Hub", GameSceneManager.GetCurrentSceneName());
		door = MakeShortcutDoor("sdoor_hub", new Vector3(60f, 0f, 0f));
		Assert.True(Vector3.Distance(new Vector3(60f, 0f, 0f), player.transform.position) < 0.01f);
		Assert.True(door.IsUnlocked());
		Assert.True(PlayerGlobal.instance.IsInputPausedCutscene());
	}

	[Fact]
	public void SpawnPointsTakeOnlyTheirIdAndRoomsSwitchAsThePlayerEnters() {
		LevelSpawn.currentSpawnID = "cave_start";
		GameObject other = new GameObject("OtherSpawn");
		other.SetActive(false);
		other.transform.position = new Vector3(5f, 0f, 5f);
		other.AddComponent<ForceSpawnPoint>().spawnID = "cave_end";
		other.SetActive(true);
		Assert.NotEqual(other.transform.position, player.transform.position);

		GameRoom roomA = MakeRoom("RoomA", new Vector3(0f, 0f, 100f));
		GameRoom roomB = MakeRoom("RoomB", new Vector3(30f, 0f, 100f));
		GameObject spawn = new GameObject("Spawn");
		spawn.SetActive(false);
		spawn.transform.SetParent(roomA.contents.transform);
		spawn.transform.localPosition = new Vector3(2f, 0f, 0f);
		ForceSpawnPoint point = spawn.AddComponent<ForceSpawnPoint>();
		point.spawnID = "cave_start";
		point.overrideSpawnDoor = "";
		spawn.SetActive(true);
		Assert.Equal(new Vector3(2f, 0f, 100f), player.transform.position);
		Assert.Equal("", LevelSpawn.currentSpawnID);

		// The spawn point's room wakes first; the others switch off.
		EngineLoop.Step(2);
		Assert.Same(roomA, GameRoom.currentRoom);
		Assert.False(roomB.contents.activeSelf);

		// Walking into the next room fades the screen out and activates it after the fade.
		player.transform.position = new Vector3(30f, 0f, 100f);
		EngineLoop.Step(3);
		Assert.True(ScreenFade.instance.IsFadingOut());
		Assert.Same(roomA, GameRoom.currentRoom);
		EngineLoop.RunFor(0.3f);
		Assert.Same(roomB, GameRoom.currentRoom);
		Assert.True(roomB.contents.activeSelf);
		Assert.False(roomA.contents.activeSelf);
	}

	static GameRoom MakeRoom(string name, Vector3 pos) {
		GameObject g = new GameObject(name);
		g.SetActive(false);
		g.transform.position = pos;
		BoxCollider box = g.AddComponent<BoxCollider>();
		box.size = new Vector3(20f, 10f, 20f);
		box.isTrigger = true;
		GameRoom room = g.AddComponent<GameRoom>();
		room.contents = new GameObject("_CONTENTS");
		room.contents.transform.SetParent(g.transform, false);
		room.ambientLightColor = Color.gray;
		g.SetActive(true);
		return room;
	}
}
