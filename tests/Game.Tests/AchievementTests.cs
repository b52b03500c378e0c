// An unlock reaches the Steam stand-in and the save's keys; achievements in a loaded save are synced.
using Steamworks;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Xunit;

public class AchievementTests : GameTest {
	[Fact]
	public void CheckpointTickUnlocksAchievement() {
		// The trigger box is 4 units on a side, centred at x 30, so it spans x 28 to 32.
		GameObject g = new GameObject("TSACheckpoint");
		g.transform.position = new Vector3(30f, 0f, 0f);
		g.AddComponent<BoxCollider>().isTrigger = true;
		g.transform.localScale = new Vector3(4f, 4f, 4f);
		TSACheckpoint checkpoint = g.AddComponent<TSACheckpoint>();
		checkpoint.cross = new GameObject("Cross");
		checkpoint.tick = new GameObject("Tick");
		// The spirit starts at x -30, well outside the box. Its kinematic Rigidbody lets its
		// collider raise trigger contacts without falling.
		GameObject spirit = new GameObject("Spirit");
		spirit.tag = "FSpirit";
		spirit.AddComponent<SphereCollider>();
		spirit.AddComponent<Rigidbody>().isKinematic = true;
		spirit.transform.position = new Vector3(-30f, 0f, 0f);
		// Two frames let Awake and Start run before the first check.
		EngineLoop.Step(2);
		Assert.False(checkpoint.cross.activeSelf);

		// The player gets a cross, the spirit a tick and the achievement.
		player.GetComponent<Rigidbody>().isKinematic = true;
		// The player is made kinematic first so it stays inside the box instead of dropping out.
		player.transform.position = g.transform.position;
		EngineLoop.Step(2);
		Assert.True(checkpoint.cross.activeSelf);
		// The player alone only shows the cross; the achievement waits for the spirit.
		Assert.DoesNotContain("ach_tsa", SteamUserStats.achievements);
		spirit.transform.position = g.transform.position;
		EngineLoop.Step(2);
		Assert.True(checkpoint.tick.activeSelf);
		Assert.False(checkpoint.cross.activeSelf);
		Assert.Contains("ach_tsa", SteamUserStats.achievements);
		Assert.True(GameSave.GetSaveData().IsKeyUnlocked("ach_tsa"));
		// By 1.2 seconds the tick is expected to have hidden again.
		EngineLoop.RunFor(1.2f);
		Assert.False(checkpoint.tick.activeSelf);
	}

	[Fact]
	public void CutsceneEndUnlocksItsAchievement() {
		GameObject g = new GameObject("Cutscene");
		TimelineAsset asset = ScriptableObject.CreateInstance<TimelineAsset>();
		asset.fixedDuration = 0.5f;
		g.AddComponent<PlayableDirector>().playableAsset = asset;
		g.AddComponent<CutsceneAchievement>().achievementId = "ach_soup";
		Cutscene c = g.AddComponent<Cutscene>();
		// An empty list rather than null gives the cutscene nothing to switch on.
		c.activateObjectList = new GameObject[0];
		EngineLoop.Step(2);
		c.Trigger();
		EngineLoop.Step(2);
		// The timeline lasts 0.5 seconds, so two frames after Trigger it has not ended yet.
		Assert.DoesNotContain("ach_soup", SteamUserStats.achievements);
		// The store count is captured so the check after the end can see that an unlock also
		// stores stats.
		int stored = SteamUserStats.storeCount;
		EngineLoop.RunFor(1f);
		Assert.Contains("ach_soup", SteamUserStats.achievements);
		Assert.True(SteamUserStats.storeCount > stored);
		Assert.True(GameSave.GetSaveData().IsKeyUnlocked("ach_soup"));

		// Stats go to Steam and to the save's counts.
		AchievementControl.SetStatValue("stat_owls", 2);
		Assert.Equal(2, SteamUserStats.stats["stat_owls"]);
		Assert.Equal(2, GameSave.GetSaveData().GetCountKey("stat_owls"));
	}

	[Fact]
	public void LoadedSaveSyncsItsAchievements() {
		// One key is an achievement and one is not; only the first should be synced.
		GameSave.GetSaveData().SetKeyState("ach_crows", true);
		GameSave.GetSaveData().SetKeyState("not_an_achievement", true);
		GameSave.SaveGameState();
		// A new GameSave with the same saveId reads back what SaveGameState just wrote.
		GameSave loaded = new GameSave(GameSave.GetSaveData().saveId);
		loaded.Load(false);
		Assert.True(loaded.IsLoaded());
		// Loading alone unlocks nothing; the sync happens only in CheckAchievementsInSaveFile.
		Assert.DoesNotContain("ach_crows", SteamUserStats.achievements);
		AchievementControl.CheckAchievementsInSaveFile(loaded);
		Assert.Contains("ach_crows", SteamUserStats.achievements);
		Assert.DoesNotContain("not_an_achievement", SteamUserStats.achievements);

		// Without Steam, an unlock still reaches the save.
		SteamManager.Initialized = false;
		// The finally block restores Initialized so later facts still see Steam, even if the
		// unlock throws.
		try {
			AchievementControl.UnlockAchievement("ach_truth");
		} finally {
			SteamManager.Initialized = true;
		}
		Assert.True(GameSave.GetSaveData().IsKeyUnlocked("ach_truth"));
		Assert.DoesNotContain("ach_truth", SteamUserStats.achievements);
	}
}
