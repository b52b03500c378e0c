// J26 collectables: collecting counts, grants its reward and is kept in the save.
using UnityEngine;
using Xunit;

public class CollectableTests : GameTest {
	// A crow shrine as the scene holds it: eyes, shrine mesh, and its heart shard item with a key.
	static CrowShrine MakeShrine(string keyId, out Item_HeartContainer item) {
		GameObject g = new GameObject("CrowShrine");
		g.SetActive(false);
		CrowShrine shrine = g.AddComponent<CrowShrine>();
		shrine.eyes = new[] { new GameObject("Eyes").AddComponent<MeshRenderer>() };
		shrine.eyes[0].sharedMaterial = new Material((Shader)null);
		shrine.shrine = new GameObject("Shrine").AddComponent<MeshRenderer>();
		shrine.anim = g.AddComponent<Animator>();
		shrine.animControl = new RuntimeAnimatorController();
		GameObject itemObj = new GameObject("HeartItem");
		itemObj.transform.SetParent(g.transform);
		itemObj.AddComponent<BaseKey>().uniqueId = keyId;
		item = itemObj.AddComponent<Item_HeartContainer>();
		item.shard_id = "heart_shard";
		item.giveHp = true;
		item.speech = new GameObject("ShardSpeech").AddComponent<NPCCharacter>();
		item.speech.transform.SetParent(itemObj.transform);
		item.worldItem = new GameObject("World");
		item.worldItem.AddComponent<MeshRenderer>();
		item.uiItem3D = new GameObject("UI3D");
		item.uiShards = new GameObject[4];
		for (int i = 0; i < 4; i++) {
			item.uiShards[i] = new GameObject("Shard" + i);
			item.uiShards[i].SetActive(false);
		}
		g.SetActive(true);
		return shrine;
	}

	[Fact]
	public void FourthHeartShardGrantsAHeartAndStaysCollected() {
		GameSave save = GameSave.GetSaveData();
		save.SetCountKey("heart_shard", 3);
		int maxHp = UIHealthEnergyBar.instance.GetMaxHealth();
		CrowShrine shrine = MakeShrine("shrine_forest", out Item_HeartContainer item);
		GameObject counterObj = new GameObject("ShrineCounter");
		counterObj.SetActive(false);
		ShrineCounter counter = counterObj.AddComponent<ShrineCounter>();
		counter.maxShrines = 1;
		counter.finishedId = "all_shrines";
		counterObj.SetActive(true);
		EngineLoop.Step(2);

		// The shrine's animation reaches its glow; the item's speech then ends.
		shrine.StartGlow();
		Assert.True(item.uiShards[3].activeSelf);
		Assert.Equal("heart_shard_4", item.speech.speech_id[0].id);
		Assert.True(PlayerGlobal.instance.IsInputPausedCutscene());
		item.gameObject.SendMessage("SpeechComplete");
		EngineLoop.Step(2);
		Assert.False(item);
		Assert.Equal(maxHp + 1, UIHealthEnergyBar.instance.GetMaxHealth());
		Assert.Equal(maxHp + 1, save.GetCountKey("max_hp"));
		Assert.Equal(0, save.GetCountKey("heart_shard"));
		Assert.Equal(1, save.GetCountKey("heart_shard_complete"));
		Assert.Equal(1, save.GetCountKey("shrine_count"));
		Assert.True(save.IsKeyUnlocked("shrine_forest"));
		Assert.False(PlayerGlobal.instance.IsInputPausedCutscene());
		EngineLoop.RunFor(1.1f);
		Assert.True(save.IsKeyUnlocked("all_shrines"));

		// Back in the scene, the shrine shows as done and its item is gone.
		GameSceneManager.LoadScene("lvl_Forest");
		EngineLoop.Step(2);
		shrine = MakeShrine("shrine_forest", out item);
		EngineLoop.Step(2);
		Assert.False(item.uiItem3D);
		Assert.Same(shrine.animControl, shrine.anim.runtimeAnimatorController);
	}

	[Fact]
	public void FirstShardCountsWithoutReward() {
		GameSave save = GameSave.GetSaveData();
		int maxHp = UIHealthEnergyBar.instance.GetMaxHealth();
		MakeShrine("shrine_swamp", out Item_HeartContainer item);
		EngineLoop.Step(2);
		item.Trigger();
		Assert.True(item.uiShards[0].activeSelf);
		Assert.False(item.uiShards[1].activeSelf);
		Assert.Equal("heart_shard_1", item.speech.speech_id[0].id);
		Assert.Equal(1, save.GetCountKey("heart_shard_total"));
		item.SpeechComplete();
		Assert.Equal(1, save.GetCountKey("heart_shard"));
		Assert.Equal(0, save.GetCountKey("heart_shard_complete"));
		Assert.Equal(maxHp, UIHealthEnergyBar.instance.GetMaxHealth());
	}

	[Fact]
	public void SoulKeyCountsThenRisesAndUnlocksItsKeyAfterItsWords() {
		GameObject g = new GameObject("SoulKey");
		g.SetActive(false);
		g.transform.position = new Vector3(0f, 0f, 20f);
		BaseKey key = g.AddComponent<BaseKey>();
		key.uniqueId = "soul_mansion";
		SoulKey soul = g.AddComponent<SoulKey>();
		soul.counterKeyId = "mansion_souls";
		soul.exitCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		GameObject words = new GameObject("Words");
		words.transform.SetParent(g.transform);
		NPCCharacter npc = words.AddComponent<NPCCharacter>();
		npc.speech_id = new[] { new NPCCharacter.SpeechKey { id = "soul_words_none", unlocks = "soul_mansion_spoken" } };
		g.SetActive(true);
		EngineLoop.Step(2);

		soul.Trigger();
		GameSave save = GameSave.GetSaveData();
		Assert.Equal(1, save.GetCountKey("crow_soul_count"));
		Assert.Equal(1, save.GetCountKey("mansion_souls"));
		Assert.True(ScreenFade.instance.IsFadingOut());
		Assert.True(PlayerGlobal.instance.IsInputPausedCutscene());
		EngineLoop.RunFor(1.7f);
		Assert.True(ScreenFade.instance.IsFadingIn());
		Assert.False(key.IsUnlocked());
		EngineLoop.RunFor(2.1f);
		Assert.True(g.transform.position.y > 9f);
		Assert.True(save.IsKeyUnlocked("soul_mansion"));

		// A soul whose words were already spoken is gone when its scene loads.
		save.SetKeyState("soul_mansion_spoken", true);
		GameObject again = Object.Instantiate(g);
		EngineLoop.Step(2);
		Assert.False(again);
	}

	[Fact]
	public void KeyShrineOpensOnItsKeysAndItsCollectedKeyIsCounted() {
		BaseKey plate = new GameObject("Plate").AddComponent<BaseKey>();
		GameObject g = new GameObject("KeyShrine");
		g.SetActive(false);
		Animator anim = g.AddComponent<Animator>();
		KeyShrine shrine = g.AddComponent<KeyShrine>();
		shrine.key = new[] { plate };
		GameObject keyObj = new GameObject("Key");
		keyObj.transform.SetParent(g.transform);
		ButtonPromptArea prompt = keyObj.AddComponent<ButtonPromptArea>();
		CollectableKey collectable = keyObj.AddComponent<CollectableKey>();
		collectable.keyId = "forest_key_1";
		collectable.type = CollectableKey.KeyType.Forest;
		collectable.jumpCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		collectable.glowMesh = keyObj.AddComponent<MeshRenderer>();
		new GameObject("Floater").AddComponent<ItemFloater>().transform.SetParent(keyObj.transform);
		g.SetActive(true);
		EngineLoop.Step(2);
		Assert.True(shrine.IsLocked());
		Assert.False(prompt.enabled);

		plate.Unlock();
		EngineLoop.Step(2);
		Assert.True(shrine.IsUnlocked());
		Assert.True(anim.GetBool("unlock"));
		Assert.True(prompt.enabled);

		collectable.Trigger();
		EngineLoop.RunFor(1.6f);
		Assert.False(keyObj);
		Assert.Equal(1, CollectableKey.KeyCount(CollectableKey.KeyType.Forest));
		Assert.True(GameSave.GetSaveData().IsKeyUnlocked("forest_key_1"));
		Assert.True(CollectableKey.UseKey(CollectableKey.KeyType.Forest));
		Assert.False(CollectableKey.UseKey(CollectableKey.KeyType.Forest));
		Assert.Equal(0, CollectableKey.KeyCount(CollectableKey.KeyType.Forest));
	}
}
