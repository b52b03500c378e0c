// Collectables: collecting counts, grants its reward and is kept in the save.
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds by hand the scene objects that a collectable needs and then checks the counts
/// and keys that collecting leaves in the save, which it reads through GameSave.GetSaveData.
/// </summary>
public class CollectableTests : GameTest {
	// A crow shrine as the scene holds it: eyes, shrine mesh, and its heart shard item with a key.
	static CrowShrine MakeShrine(string keyId, out Item_HeartContainer item) {
		// The object is built inactive and only switched on at the end, so the components' Awake
		// and OnEnable run once every field below has been filled in.
		GameObject g = new GameObject("CrowShrine");
		g.SetActive(false);
		CrowShrine shrine = g.AddComponent<CrowShrine>();
		shrine.eyes = new[] { new GameObject("Eyes").AddComponent<MeshRenderer>() };
		shrine.eyes[0].sharedMaterial = new Material((Shader)null);
		shrine.shrine = new GameObject("Shrine").AddComponent<MeshRenderer>();
		shrine.anim = g.AddComponent<Animator>();
		shrine.animControl = new RuntimeAnimatorController();
		GameObject itemObj = new GameObject("HeartItem");
		// The item sits under the shrine object, and the first test reaches it only through
		// shrine.StartGlow.
		itemObj.transform.SetParent(g.transform);
		// This key's id is what the save marks as unlocked once the shard is collected, and it is
		// how a rebuilt shrine recognises that it is done.
		itemObj.AddComponent<BaseKey>().uniqueId = keyId;
		item = itemObj.AddComponent<Item_HeartContainer>();
		// shard_id is the stem for every save counter and speech id that the item writes:
		// heart_shard, heart_shard_total, heart_shard_complete and heart_shard_N.
		item.shard_id = "heart_shard";
		item.giveHp = true;
		item.speech = new GameObject("ShardSpeech").AddComponent<NPCCharacter>();
		item.speech.transform.SetParent(itemObj.transform);
		item.worldItem = new GameObject("World");
		item.worldItem.AddComponent<MeshRenderer>();
		item.uiItem3D = new GameObject("UI3D");
		// There are four shard slots, one per shard of a set. Collecting shard n shows slot n - 1,
		// so the first shard shows slot 0 and the fourth shows slot 3.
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
		// Three shards are already held, so this shrine's shard is the fourth and completes a set.
		save.SetCountKey("heart_shard", 3);
		// The maximum health is read before collecting so that the +1 reward can be compared
		// against it.
		int maxHp = UIHealthEnergyBar.instance.GetMaxHealth();
		CrowShrine shrine = MakeShrine("shrine_forest", out Item_HeartContainer item);
		GameObject counterObj = new GameObject("ShrineCounter");
		counterObj.SetActive(false);
		ShrineCounter counter = counterObj.AddComponent<ShrineCounter>();
		// Only one shrine is required, so shrine_count reaching 1 is enough for the counter to
		// unlock finishedId.
		counter.maxShrines = 1;
		counter.finishedId = "all_shrines";
		counterObj.SetActive(true);
		EngineLoop.Step(2);

		// The shrine's animation reaches its glow; the item's speech then ends.
		shrine.StartGlow();
		// The fourth slot is shown, and the speech id carries the new count: 3 + 1 = 4.
		Assert.True(item.uiShards[3].activeSelf);
		Assert.Equal("heart_shard_4", item.speech.speech_id[0].id);
		// Player input stays paused from the glow until the item's words end.
		Assert.True(PlayerGlobal.instance.IsInputPausedCutscene());
		// SendMessage calls SpeechComplete on every component of the item's object, which is the
		// same way the end of dialogue reaches it.
		item.gameObject.SendMessage("SpeechComplete");
		EngineLoop.Step(2);
		// Unity's bool conversion is false for a destroyed object, so this shows the item removed
		// itself.
		Assert.False(item);
		Assert.Equal(maxHp + 1, UIHealthEnergyBar.instance.GetMaxHealth());
		Assert.Equal(maxHp + 1, save.GetCountKey("max_hp"));
		// Once the set is complete the shard count goes back to 0, and completed sets are counted
		// separately.
		Assert.Equal(0, save.GetCountKey("heart_shard"));
		Assert.Equal(1, save.GetCountKey("heart_shard_complete"));
		Assert.Equal(1, save.GetCountKey("shrine_count"));
		Assert.True(save.IsKeyUnlocked("shrine_forest"));
		Assert.False(PlayerGlobal.instance.IsInputPausedCutscene());
		// The counter unlocks all_shrines only after about a second, so the check waits 1.1 s.
		EngineLoop.RunFor(1.1f);
		Assert.True(save.IsKeyUnlocked("all_shrines"));

		// Back in the scene, the shrine shows as done and its item is gone.
		GameSceneManager.LoadScene("lvl_Forest");
		EngineLoop.Step(2);
		// The rebuilt shrine uses the same key id, so it reads the unlocked state written to the
		// save above.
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
		// heart_shard_total already rises at Trigger, while heart_shard itself only rises once
		// SpeechComplete runs.
		Assert.Equal(1, save.GetCountKey("heart_shard_total"));
		// This is a direct call, not a SendMessage, and it has the same effect on the counts.
		item.SpeechComplete();
		Assert.Equal(1, save.GetCountKey("heart_shard"));
		Assert.Equal(0, save.GetCountKey("heart_shard_complete"));
		// One shard out of four completes no set, so maximum health is unchanged.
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
		// When spoken, this speech entry unlocks soul_mansion_spoken. The last part of the test
		// sets that key directly.
		npc.speech_id = new[] { new NPCCharacter.SpeechKey { id = "soul_words_none", unlocks = "soul_mansion_spoken" } };
		g.SetActive(true);
		EngineLoop.Step(2);

		soul.Trigger();
		GameSave save = GameSave.GetSaveData();
		// One trigger raises two counters: the shared crow_soul_count and this soul's own
		// counterKeyId.
		Assert.Equal(1, save.GetCountKey("crow_soul_count"));
		Assert.Equal(1, save.GetCountKey("mansion_souls"));
		Assert.True(ScreenFade.instance.IsFadingOut());
		Assert.True(PlayerGlobal.instance.IsInputPausedCutscene());
		EngineLoop.RunFor(1.7f);
		Assert.True(ScreenFade.instance.IsFadingIn());
		// At 1.7 s the fade has turned back in, but the key is still locked. The unlock comes
		// later, with the rise.
		Assert.False(key.IsUnlocked());
		EngineLoop.RunFor(2.1f);
		// A height above 9 shows that the rise driven by exitCurve has run, starting from y = 0.
		Assert.True(g.transform.position.y > 9f);
		Assert.True(save.IsKeyUnlocked("soul_mansion"));

		// A soul whose words were already spoken is gone when its scene loads.
		save.SetKeyState("soul_mansion_spoken", true);
		// Instantiate copies g along with its components and its child words, so the copy runs its
		// start-up with the spoken key already set.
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
		// The shrine opens once its listed keys are unlocked. Here it lists a single plate.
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
		// The pickup prompt stays disabled for as long as the shrine is locked.
		Assert.False(prompt.enabled);

		plate.Unlock();
		EngineLoop.Step(2);
		Assert.True(shrine.IsUnlocked());
		Assert.True(anim.GetBool("unlock"));
		Assert.True(prompt.enabled);

		collectable.Trigger();
		// Collecting is not immediate: the key object is only destroyed after this wait.
		EngineLoop.RunFor(1.6f);
		Assert.False(keyObj);
		Assert.Equal(1, CollectableKey.KeyCount(CollectableKey.KeyType.Forest));
		Assert.True(GameSave.GetSaveData().IsKeyUnlocked("forest_key_1"));
		// UseKey spends one key of the type. The first call succeeds; the second finds none left,
		// returns false, and the count stays at 0 rather than going negative.
		Assert.True(CollectableKey.UseKey(CollectableKey.KeyType.Forest));
		Assert.False(CollectableKey.UseKey(CollectableKey.KeyType.Forest));
		Assert.Equal(0, CollectableKey.KeyCount(CollectableKey.KeyType.Forest));
	}

	[Fact]
	public void FourthArrowShardAddsAChargeToTheBowAndItsBar() {
		GameSave save = GameSave.GetSaveData();
		// Three arrow shards are already held, so the shard collected here is the fourth.
		save.SetCountKey("arrow_shard", 3);
		// The HUD's d-pad as the scene holds it.
		GameObject hud = new GameObject("WeaponSwitcher");
		hud.SetActive(false);
		WeaponSwitcher switcher = hud.AddComponent<WeaponSwitcher>();
		switcher.dpadIcons = new DpadSelectionIcon[4];
		for (int i = 0; i < 4; i++) {
			GameObject g = new GameObject("Icon" + i);
			g.transform.SetParent(hud.transform);
			g.AddComponent<RectTransform>();
			DpadSelectionIcon icon = g.AddComponent<DpadSelectionIcon>();
			// Only the first d-pad icon carries the arrow weapon; the other three are left empty.
			icon.weaponId = i == 0 ? "arrow" : "";
			// A single Image serves as the icon, the dot and the border.
			icon.icon = icon.dot = icon.border = g.AddComponent<UnityEngine.UI.Image>();
			icon.curve = AnimationCurve.Linear(0, 0, 1, 1);
			switcher.dpadIcons[i] = icon;
		}
		hud.SetActive(true);
		MakeShrine("shrine_arrow", out Item_HeartContainer item);
		item.shard_id = "arrow_shard";
		item.giveHp = false;
		item.giveArrow = true;
		EngineLoop.Step(2);
		// Two charges are spent first, so the later charge count shows whether the bar comes back
		// full.
		UIArrowChargeBar.instance.LoseCharge(2);

		item.Trigger();
		item.SpeechComplete();
		Assert.Equal(1, save.GetCountKey("extra_arrow_charges"));
		Assert.Equal(1, save.GetCountKey("arrow_shard_complete"));
		EngineLoop.Step(10);
		// After the reward the bar holds five nodes and reads 5 charges, even though two were
		// spent before, so the new charge comes with a full bar.
		Assert.Equal(5, UIArrowChargeBar.instance.GetComponentsInChildren<UIArrowChargeNode>(true).Length);
		Assert.Equal(5f, UIArrowChargeBar.instance.GetChargeCount());

		// Kept in the save file.
		save.Save();
		// A new GameSave with the same saveId reads back the file that Save just wrote; LoadBinary
		// reports whether that worked.
		GameSave loaded = new GameSave(save.saveId);
		Assert.True(loaded.LoadBinary(false));
		Assert.Equal(1, loaded.GetCountKey("extra_arrow_charges"));
		// The shrine's own key is persisted along with the reward count.
		Assert.True(loaded.IsKeyUnlocked("shrine_arrow"));
	}

	// A truth tablet as the scene holds it: its prompt, its pickup words and its visuals.
	static TruthTablet MakeTablet(string uniqueId, bool shard) {
		GameObject g = new GameObject("TruthTablet");
		g.SetActive(false);
		TruthTablet tablet = g.AddComponent<TruthTablet>();
		// All shards share one item id while plain tablets use their unique id, so shards are told
		// apart only by uniqueId.
		tablet.itemId = shard ? "truthshard" : uniqueId;
		tablet.uniqueId = uniqueId;
		tablet.isShard = shard;
		tablet.zoomCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		tablet.fader = g.AddComponent<UnityEngine.UI.Image>();
		tablet.visuals = new GameObject("Visuals").transform;
		tablet.visuals.SetParent(g.transform);
		new GameObject("Prompt").AddComponent<ButtonPromptArea>().transform.SetParent(g.transform);
		tablet.pickupText = new GameObject("PickupText").AddComponent<NPCCharacter>();
		tablet.pickupText.transform.SetParent(g.transform);
		// Shards get this entry replaced at start-up: the tablet test expects truth_shard_pickupN
		// there.
		tablet.pickupText.speech_id = new[] { new NPCCharacter.SpeechKey { id = "truth_tablet", responseList = new string[0] } };
		GameObject canvas = new GameObject("Canvas");
		canvas.AddComponent<Canvas>();
		canvas.transform.SetParent(tablet.pickupText.transform);
		GameObject bubble = new GameObject("Bubble");
		bubble.transform.SetParent(canvas.transform);
		new GameObject("Box").transform.SetParent(bubble.transform);
		NPCSpeechBubble speech = bubble.AddComponent<NPCSpeechBubble>();
		speech.openCurve = AnimationCurve.Linear(0, 0, 1, 1);
		speech.text = new GameObject("Text").AddComponent<TMPro.TextMeshProUGUI>();
		// GetChild(0) is Box, the only child added to the bubble so far, so the text ends up
		// inside Box.
		speech.text.transform.SetParent(bubble.transform.GetChild(0));
		g.SetActive(true);
		return tablet;
	}

	/// <summary>
	/// Picks a tablet up the way play does: trigger it, call the player's Anim_PickupCanSpin step
	/// directly, wait, press E to move past the words, then wait for the pickup to finish.
	/// </summary>
	static void pickUp(TruthTablet tablet) {
		tablet.Trigger();
		EngineLoop.Step(2);
		Boot.player.GetComponentInChildren<PlayerAnimation>().Anim_PickupCanSpin();
		EngineLoop.RunFor(1f);
		// E is held for three frames and then released.
		Input.SetKey(KeyCode.E, true);
		EngineLoop.Step(3);
		Input.SetKey(KeyCode.E, false);
		EngineLoop.RunFor(2.5f);
	}

	[Fact]
	public void TruthTabletsCountAndTheThirdShardGivesTheSeventhTablet() {
		GameSave save = GameSave.GetSaveData();
		TruthTablet tablet = MakeTablet("truthtablet_1", false);
		EngineLoop.Step(2);
		pickUp(tablet);
		Assert.False(tablet);
		Assert.Equal(1, save.GetCountKey("truth_tablet_count"));
		// The save key is drop_ followed by the tablet's uniqueId.
		Assert.True(save.IsKeyUnlocked("drop_truthtablet_1"));
		Assert.False(PlayerGlobal.instance.IsInputPausedCutscene());

		// Shards: the words follow the count; the third also gives tablet 7 and the achievement.
		for (int n = 1; n <= 3; n++) {
			TruthTablet shard = MakeTablet("truthshard_" + n, true);
			EngineLoop.Step(2);
			// The pickup words follow the shard's number: the n-th shard collected gets
			// truth_shard_pickupn.
			Assert.Equal("truth_shard_pickup" + n, shard.pickupText.speech_id[0].id);
			pickUp(shard);
			Assert.Equal(n, save.GetCountKey("truth_shard"));
		}
		// Three shards add up to one tablet: 1 + 1 = 2.
		Assert.Equal(2, save.GetCountKey("truth_tablet_count"));
		Assert.True(save.IsKeyUnlocked("drop_truthtablet_7"));
		Assert.True(save.IsKeyUnlocked("ach_owls"));

		// A collected tablet is gone when its scene loads again.
		tablet = MakeTablet("truthtablet_1", false);
		EngineLoop.Step(2);
		Assert.False(tablet);
	}

	// The shrine's eyes for the tablets, its door and its prompt.
	static TruthShrine MakeTruthShrine(int eyes) {
		GameObject g = new GameObject("TruthShrine");
		g.SetActive(false);
		g.transform.position = new Vector3(0f, 0f, 10f);
		TruthShrine shrine = g.AddComponent<TruthShrine>();
		shrine.eyes = new GameObject[eyes];
		shrine.keylist = new string[eyes];
		shrine.colorList = new Color[eyes];
		for (int i = 0; i < eyes; i++) {
			shrine.eyes[i] = new GameObject("Eye" + i);
			shrine.eyes[i].AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			// Eye i watches tablet i + 1, so eye 0 matches truthtablet_1.
			shrine.keylist[i] = "truthtablet_" + (i + 1);
			shrine.colorList[i] = Color.white;
		}
		shrine.glowPower = 1f;
		shrine.sineCurve = shrine.doorOpenCurve = shrine.rumblePower = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		shrine.movingDoor = new GameObject("Door").transform;
		shrine.movingDoor.position = g.transform.position;
		// The door moves first to DoorDown, three units below, and then to DoorAside, four units
		// across, taking doorOpenMaxTime (1 s) for each step.
		shrine.endDoorTransform = new[] { new GameObject("DoorDown").transform, new GameObject("DoorAside").transform };
		shrine.endDoorTransform[0].position = new Vector3(0f, -3f, 10f);
		shrine.endDoorTransform[1].position = new Vector3(4f, -3f, 10f);
		shrine.doorOpenMaxTime = new[] { 1f, 1f };
		shrine.promptArea = new GameObject("Prompt").AddComponent<ButtonPromptArea>();
		g.SetActive(true);
		return shrine;
	}

	[Fact]
	public void TruthShrineShowsItsTabletsAndOpensOnlyWhenAllAreFound() {
		GameSave save = GameSave.GetSaveData();
		// The save key carries the drop_ prefix ahead of the keylist entry truthtablet_1.
		save.SetKeyState("drop_truthtablet_1", true);
		TruthShrine shrine = MakeTruthShrine(2);
		EngineLoop.Step(2);
		Assert.True(shrine.eyes[0].activeSelf);
		// Only eyes whose tablet has been found are shown, and the prompt stays hidden until all
		// of them are.
		Assert.False(shrine.eyes[1].activeSelf);
		Assert.False(shrine.promptArea.gameObject.activeSelf);
		// The found tablet's eye glows once the player is near.
		Assert.Equal(0f, shrine.eyes[0].GetComponent<MeshRenderer>().material.GetColor("_EmissionColor").r);
		EngineLoop.RunFor(0.5f);
		Assert.True(shrine.eyes[0].GetComponent<MeshRenderer>().material.GetColor("_EmissionColor").r > 0.9f);

		// With every tablet found, the prompt opens it; the door moves through its two steps and the count is made whole.
		// The three shards found in an older save are repaired into tablet 7 when the shrine starts.
		save.SetKeyState("drop_truthtablet_2", true);
		// Only the shard keys are set, not the truth_shard count. The shrine derives the count of
		// 3 and tablet 7 from them at start.
		for (int i = 1; i <= 3; i++) save.SetKeyState("drop_truthshard_" + i, true);
		GameSceneManager.LoadScene("lvl_Shrine");
		EngineLoop.Step(2);
		shrine = MakeTruthShrine(2);
		EngineLoop.Step(2);
		Assert.True(shrine.promptArea.gameObject.activeSelf);
		Assert.Equal(3, save.GetCountKey("truth_shard"));
		Assert.True(save.IsKeyUnlocked("drop_truthtablet_7"));
		shrine.Trigger();
		// Trigger sets the count to 7 even though this shrine has only two eyes.
		Assert.Equal(7, save.GetCountKey("truth_tablet_count"));
		EngineLoop.RunFor(1.1f);
		// After the first step the door has dropped to y = -3 (checked to two decimals). The
		// second step then brings it to DoorAside exactly.
		Assert.Equal(-3f, shrine.movingDoor.position.y, 2);
		EngineLoop.RunFor(1.1f);
		Assert.Equal(new Vector3(4f, -3f, 10f), shrine.movingDoor.position);
	}

	[Fact]
	public void PotCounterMarksTheLastPotThenTheEndAndPointsToTheNextArea() {
		GameSave save = GameSave.GetSaveData();
		save.SetKeyState("pothead_nightgarden1", true);
		// One plant out of maxPlants 3 has been found, which leaves two, so pots_one_left is not
		// yet due.
		save.SetCountKey("plant_count", 1);
		save.SetKeyState("pot_forest_1", true);
		GameObject g = new GameObject("Pothead");
		g.SetActive(false);
		PotCounter counter = g.AddComponent<PotCounter>();
		counter.maxPlants = 3;
		counter.finalId = "pots_one_left";
		counter.lastLocationLine = new GameObject("Hint").AddComponent<NPCCharacter>();
		// The hint's speech id starts out empty, and SpeechComplete fills it in.
		counter.lastLocationLine.speech_id = new[] { new NPCCharacter.SpeechKey { id = "" } };
		counter.ids_forest = new[] { "pot_forest_1" };
		counter.ids_dungeon = new string[0];
		counter.ids_swamp = new[] { "pot_swamp_1" };
		counter.ids_connect_caves = counter.ids_fortress = counter.ids_fortress_outside = counter.ids_mountaintops = counter.ids_graveyard = new string[0];
		counter.ids_crypt = counter.ids_gardens = counter.ids_mansion = counter.ids_basement_lab = new string[0];
		g.SetActive(true);
		EngineLoop.RunFor(1.1f);
		Assert.False(save.IsKeyUnlocked("pots_one_left"));

		// The pothead names the first area with a pot left.
		counter.SpeechComplete();
		// Forest's only pot is already unlocked and dungeon lists none, so swamp is the first area
		// with a pot left.
		Assert.Equal("pothead_pots_swamp", counter.lastLocationLine.speech_id[0].id);

		save.IncreaseCountKey("plant_count", 1);
		EngineLoop.RunFor(1.1f);
		// Two of three found leaves one, so finalId unlocks while allplants does not.
		Assert.True(save.IsKeyUnlocked("pots_one_left"));
		Assert.False(save.IsKeyUnlocked("allplants"));
		save.IncreaseCountKey("plant_count", 1);
		EngineLoop.RunFor(1.1f);
		Assert.True(save.IsKeyUnlocked("allplants"));
		// With all three found, allplants unlocks and the counter switches itself off.
		Assert.False(counter.enabled);
	}
}
