// Cutscenes lock input, run on their timeline, can be skipped and hand control back; staged objects follow the keys.
using InControl;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Xunit;

/// <summary>
/// Each test builds its cutscene objects by hand and checks the input lock, the player's pause and
/// the keys set once the cutscene ends.
/// </summary>
public class CutsceneTests : GameTest {
	// A cutscene object with its timeline of the given length and the key it unlocks at its end.
	Cutscene cutscene(float length, string keyId, out BaseKey key) {
		GameObject g = new GameObject("Cutscene");
		g.SetActive(false);
		TimelineAsset asset = ScriptableObject.CreateInstance<TimelineAsset>();
		asset.fixedDuration = length;
		g.AddComponent<PlayableDirector>().playableAsset = asset;
		key = g.AddComponent<BaseKey>();
		key.uniqueId = keyId;
		Cutscene c = g.AddComponent<Cutscene>();
		c.activateObjectList = new GameObject[0];
		g.SetActive(true);
		return c;
	}

	[Fact]
	public void CutsceneLocksInputIsSkippedAndHandsBack() {
		Cutscene c = cutscene(30f, "intro_seen", out BaseKey key);
		GameObject after = new GameObject("After");
		after.SetActive(false);
		c.activateObjectList = new[] { after };
		c.skippable = true;
		GameObject before = new GameObject("Before"), staged = new GameObject("Staged");
		staged.SetActive(false);
		CutsceneControl control = new GameObject("Stages").AddComponent<CutsceneControl>();
		// A stage with an empty keyId is in force from the start. The later stage takes over once
		// intro_seen is unlocked.
		control.stages = new[] {
			new CutsceneControl.CutsceneStage { keyId = "", turnOn = before },
			new CutsceneControl.CutsceneStage { keyId = "intro_seen", turnOn = staged, turnOff = before }
		};
		EngineLoop.Step(2);
		Assert.True(before.activeSelf);
		Assert.False(staged.activeSelf);

		c.Trigger();
		EngineLoop.Step(2);
		Assert.True(Cutscene.InputLocked());
		Assert.True(PlayerGlobal.instance.InputPaused());
		Assert.True(c.IsTimelinePlaying());
		// Two seconds into a 30 s timeline, input is still locked.
		EngineLoop.RunFor(2f);
		Assert.True(Cutscene.InputLocked());

		// Holding a key skips to the end of the timeline.
		Input.SetKey(KeyCode.E, true);
		EngineLoop.RunFor(1f);
		Input.SetKey(KeyCode.E, false);
		EngineLoop.RunFor(0.5f);
		// Only 3.5 s into a 30 s timeline everything reads as finished, so the end came from the
		// skip.
		Assert.False(Cutscene.InputLocked());
		Assert.False(PlayerGlobal.instance.InputPaused());
		Assert.False(c.IsTriggered());
		Assert.True(key.IsUnlocked());
		Assert.True(GameSave.GetSaveData().IsKeyUnlocked("intro_seen"));
		Assert.True(after.activeSelf);
		Assert.True(staged.activeSelf);
		Assert.False(before.activeSelf);
	}

	[Fact]
	public void CutsceneRunsToItsEndAndDoesNotReplayOnceSeen() {
		Cutscene c = cutscene(1f, "scene_seen", out BaseKey key);
		EngineLoop.Step(2);
		c.Trigger();
		EngineLoop.RunFor(0.5f);
		Assert.True(Cutscene.InputLocked());
		EngineLoop.RunFor(1f);
		Assert.False(Cutscene.InputLocked());
		Assert.True(key.IsUnlocked());

		// Its key is unlocked in the save, so a new copy of the scene's cutscene will not play again.
		Cutscene again = cutscene(1f, "scene_seen", out _);
		EngineLoop.Step(2);
		again.Trigger();
		EngineLoop.Step(2);
		Assert.False(again.IsTriggered());
		Assert.False(Cutscene.InputLocked());

		// A cutscene that is switched off mid-play releases the lock.
		Cutscene other = cutscene(10f, "", out _);
		EngineLoop.Step(2);
		other.Trigger();
		EngineLoop.Step(2);
		Assert.True(Cutscene.InputLocked());
		other.gameObject.SetActive(false);
		EngineLoop.RunFor(0.5f);
		Assert.False(Cutscene.InputLocked());
		Assert.False(PlayerGlobal.instance.InputPaused());
	}

	[Fact]
	public void ACutsceneWithNoTimelineEndsAndHandsBack() {
		GameObject g = new GameObject("Cutscene");
		g.SetActive(false);
		BaseKey key = g.AddComponent<BaseKey>();
		key.uniqueId = "bare_scene_seen";
		Cutscene c = g.AddComponent<Cutscene>();
		c.activateObjectList = new GameObject[0];
		g.SetActive(true);
		EngineLoop.Step(2);
		c.Trigger();
		EngineLoop.RunFor(0.5f);
		Assert.False(Cutscene.InputLocked());
		Assert.False(PlayerGlobal.instance.InputPaused());
		Assert.True(key.IsUnlocked());
	}

	[Fact]
	public void StagesFollowRealKeys() {
		BaseKey first = new GameObject("KeyA").AddComponent<BaseKey>(), second = new GameObject("KeyB").AddComponent<BaseKey>();
		GameObject a = new GameObject("A"), b = new GameObject("B");
		a.SetActive(false);
		b.SetActive(false);
		CutsceneControlRealKeys control = new GameObject("Stages").AddComponent<CutsceneControlRealKeys>();
		control.stages = new[] {
			new CutsceneControlRealKeys.CutsceneStage { key = first, turnOn = a },
			new CutsceneControlRealKeys.CutsceneStage { key = second, turnOn = b, turnOff = a }
		};
		EngineLoop.Step(2);
		Assert.False(a.activeSelf);
		first.Unlock();
		EngineLoop.Step(2);
		Assert.True(a.activeSelf);
		second.Unlock();
		EngineLoop.Step(2);
		Assert.True(b.activeSelf);
		Assert.False(a.activeSelf);
	}

	[Fact]
	public void APadButtonSkipsABossIntro() {
		CubeBoss boss = BossTests.cubeBoss(new Vector3(0f, 0f, 10f));
		GameObject g = new GameObject("IntroCamera");
		CutSceneCamera intro = g.AddComponent<CutSceneCamera>();
		intro.boss = boss;
		intro.modelAnim = intro.thisAnimator = g.AddComponent<Animator>();
		intro.thisCamera = g.AddComponent<Camera>();
		intro.playerSpawnPoint = g.transform;
		intro.disableOnStartFight = new GameObject[0];
		EngineLoop.Step(2);
		intro.StartCutscene();
		EngineLoop.RunFor(0.5f);
		Assert.True(PlayerGlobal.instance.InputPaused());

		// InControl's active device is set to report Action1 as pressed.
		InputManager.ActiveDevice.SetControl(InputControlType.Action1, 1);
		EngineLoop.Step(2);
		// The == comparison uses Unity's check for a destroyed component.
		Assert.True(intro == null);
		Assert.False(PlayerGlobal.instance.InputPaused());
		Assert.False(g.activeSelf);
		Assert.True(boss.HasFightStarted());
	}
}
