// Scenes, doors and rooms: a door loads its scene with the fade and the player appears at the matching door.
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The game's static state as a fresh start has it: earlier tests in the same process may have changed it.
public class SceneTests : GameTest {
	// A door as a scene holds it: a trigger with its spawn point as first child.
	static DoorTrigger MakeDoor(string id, Vector3 pos, string scene = "", string target = "", Transform parent = null, float spawnZ = 3f) {
		GameObject g = new GameObject("Door_" + id);
		// The door is built inactive and activated last, so DoorTrigger wakes with its trigger,
		// spawn child, id, scene and target already set.
		g.SetActive(false);
		g.transform.SetParent(parent);
		g.transform.position = pos;
		g.AddComponent<BoxCollider>().isTrigger = true;
		GameObject spawn = new GameObject("Spawn");
		spawn.transform.SetParent(g.transform);
		// The spawn point is the first child, spawnZ along local z. The default is 3; a crack's
		// door passes -3, which puts it behind the door.
		spawn.transform.localPosition = new Vector3(0f, 0f, spawnZ);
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
		// The room's 20 × 10 × 20 trigger spans y -55 to -45, so the player is never inside it.
		// The room only needs to be listed before the load and gone after it.
		GameRoom town = MakeRoom("Town", new Vector3(0f, -50f, 0f));
		EngineLoop.Step(2);
		player.transform.position = new Vector3(50f, 0f, 0f);
		EngineLoop.Step(2);
		Assert.True(player.GetComponent<PlayerInputControl>().IsPaused());
		Assert.True(ScreenFade.instance.IsFadingOut());
		// Entering the door's trigger pauses input and starts the fade-out while the scene is
		// still _BOOT.
		Assert.Equal("_BOOT", GameSceneManager.GetCurrentSceneName());

		EngineLoop.RunFor(0.7f);
		Assert.Equal("lvl_Forest", GameSceneManager.GetCurrentSceneName());
		Assert.DoesNotContain(town, GameRoomManager.roomList);
		// After 0.7 s, lvl_Forest is current, the town room has left roomList, and Save_.sav
		// exists in SAVEDATA.
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "SAVEDATA/Save_.sav")));

		// The new scene's objects wake as the engine loads them.
		MakeDoor("forest_back", new Vector3(-20f, 0f, 0f), "lvl_Town", "town_exit");
		DoorTrigger entry = MakeDoor("forest_entry", new Vector3(200f, 0f, 10f), "lvl_Town", "town_exit");
		// The door at (200, 0, 10) with its spawn 3 along local z gives (200, 0, 13). The player
		// stands there as soon as the matching door is created.
		Assert.Equal(new Vector3(200f, 0f, 13f), player.transform.position);
		Assert.True(DoorTrigger.spawnedAtDoor);
		// After placing the player, the door sets spawnedAtDoor and leaves currentTargetDoor
		// empty.
		Assert.Equal("", DoorTrigger.currentTargetDoor);
		EngineLoop.Step(3);
		Assert.True(ScreenFade.instance.IsFadingIn());
		EngineLoop.RunFor(0.6f);
		// The fade-in begins within three steps, and 0.6 s later the fade lock has been released.
		Assert.False(ScreenFade.instance.IsFadeLocked());
	}

	// A shortcut door with the parts its prefab holds.
	static ShortcutDoor MakeShortcutDoor(string keyId, Vector3 pos, bool startOpen = false) {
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
		// The door's own transform is playerWalkEmerge, which is why the respawn check expects the
		// player at the door's position.
		door.playerWalkEmerge = door.transform;
		door.startOpen = startOpen;
		foreach (Component c in new Component[] { door.keyholeMesh, door.unlockPrompt, door.openPrompt, door.shadowCaster.transform, door.shadowCasterBlocker.transform }) {
			// With worldPositionStays false, the children keep local zero and sit at the door's
			// position.
			c.transform.SetParent(g.transform, false);
		}
		g.SetActive(true);
		return door;
	}

	[Fact]
	public void ShortcutDoorSavesTheSpawnAndRespawnPlacesPlayerThere() {
		SceneManager.LoadScene("lvl_Hub");
		// lvl_Hub is loaded first so that it is the scene the door records as the spawn scene.
		EngineLoop.Step(2);
		ShortcutDoor door = MakeShortcutDoor("sdoor_hub", new Vector3(60f, 0f, 0f));
		EngineLoop.Step(2);
		Assert.False(door.IsUnlocked());

		door.Trigger();
		GameSave save = GameSave.GetSaveData();
		Assert.True(door.IsUnlocked());
		Assert.True(save.IsKeyUnlocked("sdoor_hub"));
		Assert.Equal("lvl_Hub", save.GetSpawnScene());
		// Trigger unlocks the door, stores sdoor_hub as an unlocked key and makes lvl_Hub with
		// sdoor_hub the save's spawn.
		Assert.Equal("sdoor_hub", save.GetSpawnID());

		// Elsewhere the player dies; the respawn goes back to the door's scene.
		SceneManager.LoadScene("lvl_Swamp");
		EngineLoop.Step(2);
		// At x -40 the player is 100 units from the door, so the later distance check shows that
		// the respawn moved it.
		player.transform.position = new Vector3(-40f, 0f, 0f);
		GameSceneManager.instance.Respawn();
		EngineLoop.Step(3);
		Assert.Equal("lvl_Hub", GameSceneManager.GetCurrentSceneName());
		door = MakeShortcutDoor("sdoor_hub", new Vector3(60f, 0f, 0f));
		Assert.True(Vector3.Distance(new Vector3(60f, 0f, 0f), player.transform.position) < 0.01f);
		// The door rebuilt after the reload starts unlocked from the saved key. It puts the player
		// at its position and holds input in a cutscene pause.
		Assert.True(door.IsUnlocked());
		Assert.True(PlayerGlobal.instance.IsInputPausedCutscene());
	}

	// A door set to start open, without a light of its own, stands open from the start.
	[Fact]
	public void ShortcutDoorSetToStartOpenIsOpen() {
		ShortcutDoor door = MakeShortcutDoor("sdoor_open", new Vector3(6f, 0f, 0f), true);
		EngineLoop.Step(2);
		Assert.True(door.IsOpen());
		// Being open from the start also counts as unlocked, with no Trigger call.
		Assert.True(door.IsUnlocked());
	}

	[Fact]
	public void SpawnPointsTakeOnlyTheirIdAndRoomsSwitchAsThePlayerEnters() {
		// Only a ForceSpawnPoint whose spawnID equals this value acts on the player.
		LevelSpawn.currentSpawnID = "cave_start";
		GameRoom roomA = MakeRoom("RoomA", new Vector3(0f, 0f, 100f));
		// RoomA spans x -10 to 10 and RoomB spans x 20 to 40, both at z 90 to 110, so the two
		// rooms do not overlap.
		GameRoom roomB = MakeRoom("RoomB", new Vector3(30f, 0f, 100f));
		// Another room's spawn point, for another id, neither moves the player nor wakes its room.
		GameObject other = new GameObject("OtherSpawn");
		other.SetActive(false);
		other.transform.SetParent(roomB.contents.transform);
		other.transform.localPosition = new Vector3(5f, 0f, 5f);
		other.AddComponent<ForceSpawnPoint>().spawnID = "cave_end";
		other.SetActive(true);
		// The check runs right after activation, so the mismatched point had its chance to act and
		// did not.
		Assert.NotEqual(other.transform.position, player.transform.position);

		GameObject spawn = new GameObject("Spawn");
		spawn.SetActive(false);
		spawn.transform.SetParent(roomA.contents.transform);
		spawn.transform.localPosition = new Vector3(2f, 0f, 0f);
		ForceSpawnPoint point = spawn.AddComponent<ForceSpawnPoint>();
		point.spawnID = "cave_start";
		point.overrideSpawnDoor = "";
		spawn.SetActive(true);
		// The matching point moves the player to RoomA's origin plus (2, 0, 0), which is (2, 0,
		// 100), at the moment it is activated.
		Assert.Equal(new Vector3(2f, 0f, 100f), player.transform.position);
		// Once used, the point leaves currentSpawnID empty.
		Assert.Equal("", LevelSpawn.currentSpawnID);

		// The spawn point's room wakes first; the others switch off.
		EngineLoop.Step(2);
		Assert.Same(roomA, GameRoom.currentRoom);
		Assert.False(roomB.contents.activeSelf);

		// Walking into the next room fades the screen out and activates it after the fade.
		player.transform.position = new Vector3(30f, 0f, 100f);
		EngineLoop.Step(3);
		Assert.True(ScreenFade.instance.IsFadingOut());
		// The switch waits on the fade: three steps in, the fade-out has begun, but RoomA is still
		// current.
		Assert.Same(roomA, GameRoom.currentRoom);
		EngineLoop.RunFor(0.3f);
		Assert.Same(roomB, GameRoom.currentRoom);
		Assert.True(roomB.contents.activeSelf);
		Assert.False(roomA.contents.activeSelf);
	}

	static GameRoom MakeRoom(string name, Vector3 pos) {
		GameObject g = new GameObject(name);
		// The room is built inactive and activated last, so GameRoom wakes with its _CONTENTS
		// child and light colour set. Its trigger is 20 × 10 × 20, centred on pos.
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

	// A crack in the wall: a solid, its door trigger (inactive until used) and the walk points.
	static CrackUseDoor MakeCrack(string id, Vector3 pos, string scene, string target) {
		GameObject g = new GameObject("Crack_" + id);
		g.SetActive(false);
		g.transform.position = pos;
		CrackUseDoor crack = g.AddComponent<CrackUseDoor>();
		crack.doorId = id;
		crack.solid = new GameObject("Solid").AddComponent<BoxCollider>();
		crack.solid.transform.SetParent(g.transform, false);
		crack.walkIn = new GameObject("WalkIn").transform;
		crack.walkIn.SetParent(g.transform, false);
		crack.walkIn.localPosition = new Vector3(0f, 0f, 2f);
		crack.walkOut = new GameObject("WalkOut").transform;
		crack.walkOut.SetParent(g.transform, false);
		// walkIn is 2 ahead of the crack and walkOut is 3 behind it, both along local z.
		crack.walkOut.localPosition = new Vector3(0f, 0f, -3f);
		// The door sits at pos + (0, 1, 2) with its spawn at local z -3, so a player arriving
		// through it appears at pos + (0, 1, -1).
		crack.doorTrigger = MakeDoor(id, pos + new Vector3(0f, 1f, 2f), scene, target, g.transform, -3f);
		g.SetActive(true);
		return crack;
	}

	[Fact]
	public void CrackDoorWalksThePlayerThroughAndOutTheOtherSide() {
		BoxCollider floor = new GameObject("Floor").AddComponent<BoxCollider>();
		floor.size = new Vector3(200f, 1f, 200f);
		floor.center = new Vector3(0f, -0.5f, 0f);
		// DontDestroyOnLoad keeps this floor through the load into lvl_Crypt and back.
		Object.DontDestroyOnLoad(floor.gameObject);
		CrackUseDoor crack = MakeCrack("mine_crack", new Vector3(0f, 0f, 40f), "lvl_Crypt", "crypt_crack");
		player.transform.position = new Vector3(0f, 0f, 30f);
		// At z 30 the player is ten units short of the crack, which stays untouched.
		EngineLoop.Step(3);
		Assert.False(crack.doorTrigger.gameObject.activeSelf);
		Assert.True(crack.solid.gameObject.activeSelf);

		crack.Trigger();
		Assert.True(PlayerGlobal.instance.IsInputPausedCutscene());
		Assert.True(crack.doorTrigger.gameObject.activeSelf);
		// The wait runs in 0.1 s slices and gives up after 100 of them, or 10 s, if lvl_Crypt
		// never becomes current.
		for (int i = 0; i < 100 && GameSceneManager.GetCurrentSceneName() != "lvl_Crypt"; i++) EngineLoop.RunFor(0.1f);
		Assert.Equal("lvl_Crypt", GameSceneManager.GetCurrentSceneName());

		crack = MakeCrack("crypt_crack", new Vector3(80f, 0f, 0f), "lvl_Mine", "mine_crack");
		// The crack at (80, 0, 0), plus the door offset (0, 1, 2), plus the spawn offset (0, 0,
		// -3), gives (80, 1, -1).
		Assert.Equal(new Vector3(80f, 1f, -1f), player.transform.position);
		EngineLoop.Step(2);
		Assert.False(crack.solid.gameObject.activeSelf);
		Assert.True(PlayerGlobal.instance.IsInputPausedCutscene());
		EngineLoop.RunFor(1.2f);
		Assert.False(PlayerGlobal.instance.IsInputPausedCutscene());
		Assert.True(crack.solid.gameObject.activeSelf);
		// While the player walks out, the solid is off. After 1.2 s input is free, the solid is
		// back and the player has gone past z -1.5, heading toward walkOut at z -3.
		Assert.True(player.transform.position.z < -1.5f);
	}

	[Fact]
	public void LinkedDoorTeleportsWithinTheSceneAfterTheFade() {
		DoorTrigger far = MakeDoor("tower_top", new Vector3(-60f, 20f, 0f));
		DoorTrigger near = MakeDoor("tower_base", new Vector3(0f, 1f, 50f));
		near.linkedLocalDoor = far;
		// near leads to far in the same scene, after a 0.3 s fade-out.
		near.fadeOutTime = 0.3f;
		EngineLoop.Step(2);
		player.transform.position = new Vector3(0f, 0f, 50f);
		EngineLoop.Step(2);
		Assert.True(ScreenFade.instance.IsFadingOut());
		Assert.Equal("_BOOT", GameSceneManager.GetCurrentSceneName());
		EngineLoop.RunFor(0.5f);
		Vector3 p = player.transform.position;
		// far's spawn child is at (-60, 20, 3). Only x and z are compared, within 0.5.
		Assert.True(Vector2.Distance(new Vector2(-60f, 3f), new Vector2(p.x, p.z)) < 0.5f);
		Assert.True(ScreenFade.instance.IsFadingIn());
		// The teleport has started the fade-in, and the scene has not changed.
		Assert.Equal("_BOOT", GameSceneManager.GetCurrentSceneName());
	}

	[Fact]
	public void ChunksAroundTheCameraStayOnAndTheRestSwitchOff() {
		LevelChunk[] chunks = new LevelChunk[3];
		for (int i = 0; i < 3; i++) {
			GameObject g = new GameObject("Chunk" + i);
			g.SetActive(false);
			g.transform.position = new Vector3(200f + 100f * i, 0f, 0f);
			// Chunks centred at x 200, 300 and 400, each 100 units wide, meet at x 250 and 350.
			g.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 100f);
			chunks[i] = g.AddComponent<LevelChunk>();
			chunks[i].contents = new GameObject("Contents" + i);
			chunks[i].contents.transform.SetParent(g.transform, false);
		}
		chunks[0].connectingChunks = new[] { chunks[1] };
		chunks[1].connectingChunks = new[] { chunks[0], chunks[2] };
		// The neighbours form a line, 0 to 1 to 2, so chunk 1 neighbours both ends.
		chunks[2].connectingChunks = new[] { chunks[1] };
		foreach (LevelChunk c in chunks) c.gameObject.SetActive(true);

		CameraMovementControl.instance.SetPosition(new Vector3(200f, 0f, 0f), true);
		EngineLoop.Step(2);
		Assert.True(chunks[0].IsOn() && chunks[1].IsOn());
		// With the camera at x 200, inside chunk 0, chunk 0 and its neighbour 1 are on and chunk 2
		// is off.
		Assert.False(chunks[2].IsOn());
		CameraMovementControl.instance.SetPosition(new Vector3(400f, 0f, 0f), true);
		EngineLoop.Step(2);
		Assert.True(chunks[2].IsOn() && chunks[1].IsOn());
		// At x 400, inside chunk 2, chunks 2 and 1 are on and chunk 0 is off.
		Assert.False(chunks[0].IsOn());
	}

	static DoorOverrider MakeOverrider(string keyId) {
		GameObject g = new GameObject("DoorOverrider");
		g.SetActive(false);
		g.AddComponent<BoxCollider>().isTrigger = true;
		DoorOverrider o = g.AddComponent<DoorOverrider>();
		o.keyId = keyId;
		o.spawnPoint = new GameObject("Spawn").transform;
		o.spawnPoint.SetParent(g.transform);
		// The overrider's trigger is a unit box at the origin, where the player stands. Its spawn
		// point is placed at world (-30, 0, 12).
		o.spawnPoint.position = new Vector3(-30f, 0f, 12f);
		g.SetActive(true);
		return o;
	}

	[Fact]
	public void DoorOverriderTakesTheSpawnOnlyInItsFirstSecond() {
		BoxCollider floor = new GameObject("Floor").AddComponent<BoxCollider>();
		floor.size = new Vector3(200f, 1f, 200f);
		floor.center = new Vector3(0f, -0.5f, 0f);
		Object.DontDestroyOnLoad(floor.gameObject);
		SceneManager.LoadScene("lvl_Garden");
		EngineLoop.Step(2);
		MakeOverrider("garden_gate");
		EngineLoop.Step(3);
		GameSave save = GameSave.GetSaveData();
		Assert.Equal("lvl_Garden", save.GetSpawnScene());
		// Made where the player stands and touched at once, the overrider sets lvl_Garden with
		// garden_gate as the spawn.
		Assert.Equal("garden_gate", save.GetSpawnID());

		// Touched after its first second, another one leaves the spawn alone.
		GameObject late = MakeOverrider("garden_late").gameObject;
		late.transform.position = new Vector3(0f, 0f, 90f);
		// The late overrider sits at z 90, away from the player, and is touched only after 1.1 s,
		// past its first second.
		EngineLoop.RunFor(1.1f);
		player.transform.position = new Vector3(0f, 0f, 90f);
		EngineLoop.Step(3);
		Assert.Equal("garden_gate", save.GetSpawnID());

		// Respawning without a door, the player stands at the overrider's spawn point.
		GameSceneManager.instance.Respawn();
		EngineLoop.Step(3);
		MakeOverrider("garden_gate");
		EngineLoop.Step(2);
		// After Respawn reloads the scene, a new garden_gate overrider puts the player at its
		// spawn point, (-30, 0, 12).
		Assert.True(Vector3.Distance(new Vector3(-30f, 0f, 12f), player.transform.position) < 0.01f);
	}

	[Fact]
	public void SceneLoaderLoadsAtOnceAndACutsceneReturnsToTheBootTitle() {
		SceneLoader loader = new GameObject("Loader").AddComponent<SceneLoader>();
		loader.sceneName = "lvl_Cellar";
		loader.LoadScene();
		// LoadScene does not switch scenes in the same call; lvl_Cellar is current two steps
		// later.
		Assert.Equal("_BOOT", GameSceneManager.GetCurrentSceneName());
		EngineLoop.Step(2);
		Assert.Equal("lvl_Cellar", GameSceneManager.GetCurrentSceneName());
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "SAVEDATA/Save_.sav")));

		// The game started in the title scene; a cutscene's return stops time, the load starts it again.
		Cutscene cutscene = new GameObject("Ending").AddComponent<Cutscene>();
		cutscene.ReturnToTitle();
		// ReturnToTitle sets timeScale to 0 at once. Two steps later _BOOT is current and
		// timeScale is back to 1.
		Assert.Equal(0f, Time.timeScale);
		EngineLoop.Step(2);
		Assert.Equal("_BOOT", GameSceneManager.GetCurrentSceneName());
		Assert.Equal(1f, Time.timeScale);
	}

	// A doorway between two rooms: stepped into facing against its forward, it walks the player on into the
	// target room and, once that room's fade is done, puts the player at its first child.
	[Fact]
	public void DoorTransitionWalksThePlayerIntoTheTargetRoomAndTeleportsAfterTheFade() {
		BoxCollider floor = new GameObject("Floor").AddComponent<BoxCollider>();
		floor.size = new Vector3(400f, 1f, 400f);
		// The floor is 400 units wide so that it still lies under the player at x 100.
		floor.center = new Vector3(0f, -0.5f, 0f);
		GameObject g = new GameObject("DoorTransition");
		g.SetActive(false);
		g.transform.position = new Vector3(0f, 0f, 8f);
		g.AddComponent<BoxCollider>().isTrigger = true;
		Transform up = new GameObject("Up").transform;
		up.SetParent(g.transform, false);
		// Up, the first child, sits at (100, 0, 8), where the player ends. Down is a second child
		// at the doorway itself.
		up.localPosition = new Vector3(100f, 0f, 0f);
		new GameObject("Down").transform.SetParent(g.transform, false);
		// The scene's order: the doorway's checks run before the rooms' in each fixed step.
		DoorTransitionTrigger door = g.AddComponent<DoorTransitionTrigger>();
		GameRoom hall = MakeRoom("Hall", new Vector3(0f, 0f, 0f));
		GameRoom stairs = MakeRoom("Stairs", new Vector3(0f, 0f, 21f));
		// Hall spans z -10 to 10 and Stairs, centred at z 21, spans z 11 to 31. The doorway at z 8
		// therefore lies inside Hall.
		door.targetRoom = stairs;
		door.fadeTime = 0.5f;
		g.SetActive(true);
		player.transform.position = Vector3.zero;
		EngineLoop.RunFor(0.3f);
		// A player at the origin is only in Hall, which becomes current within 0.3 s.
		Assert.Same(hall, GameRoom.currentRoom);

		player.transform.rotation = Quaternion.LookRotation(Vector3.back);
		player.transform.position = new Vector3(0f, 0f, 8f);
		EngineLoop.Step(2);
		// Facing -z, against the doorway's forward +z, and standing in it, the player is held in a
		// cutscene input pause.
		Assert.True(PlayerGlobal.instance.IsInputPausedCutscene());
		// The loop stops as soon as x passes 50, which only the move to Up at x 100 reaches;
		// otherwise it gives up after 100 slices of 0.1 s.
		for (int i = 0; i < 100 && player.transform.position.x < 50f; i++) EngineLoop.RunFor(0.1f);
		Assert.Same(stairs, GameRoom.currentRoom);
		Assert.True(Vector3.Distance(new Vector3(100f, 0f, 8f), player.transform.position) < 1f);
		EngineLoop.RunFor(1f);
		Assert.False(PlayerGlobal.instance.IsInputPausedCutscene());
		// Once the player is within 1 of Up and Stairs is current, input is free a second later,
		// and overrideFadeTime is 0.
		Assert.Equal(0f, GameRoom.overrideFadeTime);
	}
}
