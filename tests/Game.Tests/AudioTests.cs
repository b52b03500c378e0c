// Events, states and parameters reach the Wwise stand-in at the right moments.
using System.Linq;
using UnityEngine;
using Xunit;

public class AudioTests : GameTest {
	public AudioTests() {
		AkSoundEngine.Reset();
	}

	/// <summary>
	/// Counts the recorded calls that match the method and the name. A null value matches any
	/// value, so count("SetState", "BattleState") counts every BattleState change.
	/// </summary>
	static int count(string method, string name, string value = null) {
		return AkSoundEngine.calls.Count(c => c.method == method && c.name == name && (value == null || c.value == value));
	}

	/// <summary>
	/// Builds a fighter that can take damage and enter or leave combat through its CombatEngager.
	/// </summary>
	DamageableCharacter enemy(string name) {
		GameObject g = new GameObject(name);
		g.AddComponent<Rigidbody>();
		DamageableCharacter d = g.AddComponent<DamageableCharacter>();
		g.AddComponent<CombatEngager>();
		return d;
	}

	[Fact]
	public void BattleMusicFollowsCombatAndDeathSetsState() {
		DamageableCharacter a = enemy("A"), b = enemy("B");
		AudioChangeStateOnDeath onDeath = a.gameObject.AddComponent<AudioChangeStateOnDeath>();
		onDeath.stateId = "LevelProgress";
		onDeath.newState = "GuardDead";
		EngineLoop.Step(2);
		a.GetComponent<CombatEngager>().Engage();
		b.GetComponent<CombatEngager>().Engage();
		Assert.Equal("Battle", AkSoundEngine.states["BattleState"]);
		// A count of one shows that a second fighter engaging does not set the battle state again.
		Assert.Equal(1, count("SetState", "BattleState"));

		b.GetComponent<CombatEngager>().Disengage();
		// While one fighter is still engaged, the battle music stays on.
		Assert.Equal("Battle", AkSoundEngine.states["BattleState"]);

		// The last fighter dies: its death state is set and the battle music ends.
		a.ReceiveDamage(1000f, 0f, Vector3.zero, Vector3.zero);
		EngineLoop.Step(2);
		Assert.False(a.IsAlive());
		Assert.Equal("GuardDead", AkSoundEngine.states["LevelProgress"]);
		Assert.Equal("NoBattle", AkSoundEngine.states["BattleState"]);
		Assert.Equal(1, count("PostTrigger", "BattleEnd"));
		Assert.Contains("EnemyKill", AkSoundEngine.posted);

		// A fighter switched off leaves combat too.
		DamageableCharacter c = enemy("C");
		EngineLoop.Step(2);
		c.GetComponent<CombatEngager>().Engage();
		Assert.Equal("Battle", AkSoundEngine.states["BattleState"]);
		c.gameObject.SetActive(false);
		// No frame is stepped here, so leaving combat has to happen as the object is disabled.
		Assert.Equal("NoBattle", AkSoundEngine.states["BattleState"]);
	}

	[Fact]
	public void AreasAndTriggersPostTheirEvents() {
		GameObject box = new GameObject("SoundBox");
		box.transform.position = new Vector3(10f, 0f, 0f);
		box.AddComponent<BoxCollider>().isTrigger = true;
		box.transform.localScale = new Vector3(4f, 4f, 4f);
		SoundBox sb = box.AddComponent<SoundBox>();
		sb.eventOnEnter = "EnterCave";
		sb.eventOnExit = "ExitCave";
		// The box is inactive while AkEvent is added, so AkEvent's Awake, which hooks triggers
		// from triggerList, waits for SetActive(true) and sees the list set on the next lines.
		box.SetActive(false);
		AkEvent handler = box.AddComponent<AkEvent>();
		handler.eventName = "Drip";
		// HookTriggers matches a trigger class by the short id of its name, so this id selects the
		// class named AkTriggerEnter.
		handler.triggerList = new System.Collections.Generic.List<int> { (int)AkUtilities.ShortIDGenerator.Compute("AkTriggerEnter") };
		box.SetActive(true);

		GameObject areaObj = new GameObject("River");
		SoundArea area = areaObj.AddComponent<SoundArea>();
		area.id = "RiverLoop";
		GameObject part = new GameObject("Part");
		part.transform.SetParent(areaObj.transform);
		part.transform.position = new Vector3(0f, 0f, 20f);
		part.AddComponent<BoxCollider>().isTrigger = true;
		// The part's box spans z 19 to 21: a default size of 1 scaled by 2 around z 20.
		part.transform.localScale = new Vector3(10f, 2f, 2f);

		EngineLoop.Step(3);
		// The area posts its loop once on its own, and nothing is entered yet.
		Assert.Equal(1, count("PostEvent", "RiverLoop"));
		Assert.Equal(0, count("PostEvent", "EnterCave"));
		// Child 0 is Part, so child 1 is an object the area adds. It is expected at z 19, the
		// part's near face.
		Vector3 target = areaObj.transform.GetChild(1).position;
		Assert.Equal(19f, target.z, 1);

		player.transform.position = new Vector3(10f, player.transform.position.y, 0f);
		EngineLoop.Step(3);
		Assert.Equal(1, count("PostEvent", "EnterCave"));
		// Drip comes from the AkEvent hooked to the box's enter trigger, once per entry.
		Assert.Equal(1, count("PostEvent", "Drip"));
		player.transform.position = new Vector3(0f, player.transform.position.y, 0f);
		EngineLoop.Step(3);
		Assert.Equal(1, count("PostEvent", "ExitCave"));
		// Leaving posts ExitCave but does not repost RiverLoop.
		Assert.Equal(1, count("PostEvent", "RiverLoop"));
	}

	[Fact]
	public void BeatTrackerRetriesAndCountsBeats() {
		// While the engine reports it is not initialized, the tracker is expected to keep posting
		// its event again and again.
		AkSoundEngine.initialized = false;
		SoundBeatTracker tracker = new GameObject("Beat").AddComponent<SoundBeatTracker>();
		tracker.eventName = "BeatMusic";
		EngineLoop.RunFor(3f);
		Assert.True(count("PostEvent", "BeatMusic") > 1);
		AkSoundEngine.initialized = true;
		EngineLoop.Step(2);
		// Once the engine is up, the post count has to stop growing.
		int posts = count("PostEvent", "BeatMusic");
		EngineLoop.Step(5);
		Assert.Equal(posts, count("PostEvent", "BeatMusic"));
		AkSoundEngine.RaiseCallback(AkCallbackType.AK_MusicSyncBeat, null);
		AkSoundEngine.RaiseCallback(AkCallbackType.AK_MusicSyncBeat, null);
		// Each raised MusicSyncBeat callback adds one beat.
		Assert.Equal(2, tracker.GetBeat());
		tracker.Stop();
		Assert.Empty(AkSoundEngine.playing);
	}
}
