// Inventory and souls: items and souls are added, counted, shown and spent; a paid prompt takes its price.
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// These tests give souls and items through Inventory and check the save's count keys and the HUD
/// counter. They also press the action key at a ButtonPromptArea to see whether its prices are
/// taken and its target fires.
/// </summary>
public class InventoryTests : GameTest {
	Inventory inv => Inventory.instance;

	// The HUD's soul counter, as the UI scene holds it.
	UICount counter(string name, string id) {
		GameObject g = new GameObject(name);
		// The counter stays inactive while id, moveable and the two texts are set.
		g.SetActive(false);
		UICount c = g.AddComponent<UICount>();
		c.id = id;
		c.moveable = g.AddComponent<RectTransform>();
		c.counter = new GameObject("Count").AddComponent<TextMeshProUGUI>();
		c.addText = new GameObject("Add").AddComponent<TextMeshProUGUI>();
		g.SetActive(true);
		return c;
	}

	// A prompt area at the player with its button prompt prefab, firing a shopkeeper.
	ButtonPromptArea promptArea(out Shopkeeper shop) {
		GameObject prefab = ButtonPromptPrefab();
		GameObject menu = new GameObject("ShopMenu");
		menu.transform.SetParent(Boot.prefabs.transform);

		GameObject g = new GameObject("ShopPrompt");
		// The trigger box is placed at the player, so the prompt is already in range.
		g.transform.position = player.transform.position;
		g.AddComponent<BoxCollider>().isTrigger = true;
		shop = g.AddComponent<Shopkeeper>();
		shop.shopMenuPrefab = menu;
		ButtonPromptArea area = g.AddComponent<ButtonPromptArea>();
		area.buttonPromptPrefab = prefab;
		area.buttonPos = g.transform;
		area.prompt = "ctx_upgrades_buy";
		area.target = shop;
		area.outTween = AnimationCurve.Linear(0, 1, 1, 0);
		return area;
	}

	void pressAction() {
		Input.SetKey(KeyCode.E, true);
		EngineLoop.Step(2);
		Input.SetKey(KeyCode.E, false);
		// E is held for two frames, then half a second passes for the prompt to respond.
		EngineLoop.RunFor(0.5f);
	}

	[Fact]
	public void SoulsAreCountedShownAndSpentAtAPaidPrompt() {
		UICount souls = counter("SOULS", "souls");
		ButtonPromptArea area = promptArea(out Shopkeeper shop);
		area.soulRequirement = 5;
		EngineLoop.Step(3);
		Inventory.GainSoul(8);
		// After two seconds the counter shows the gain, and the save's currency key holds the same
		// 8.
		EngineLoop.RunFor(2f);
		Assert.Equal(8, inv.GetSoulCount());
		Assert.Equal(8, GameSave.GetSaveData().GetCountKey("currency"));
		Assert.Equal("8", souls.counter.text);
		Assert.True(souls.IsShowing());

		pressAction();
		Assert.True(area.IsTriggered());
		Assert.True(shop.IsTriggered());
		Assert.NotNull(GameObject.Find("ShopMenu(Clone)"));
		EngineLoop.RunFor(1f);
		// After paying, 8 minus 5 leaves 3 in the inventory, the save and the counter, and the add
		// text shows -5.
		Assert.Equal(3, inv.GetSoulCount());
		Assert.Equal(3, GameSave.GetSaveData().GetCountKey("currency"));
		Assert.Equal("3", souls.counter.text);
		Assert.Equal("-5", souls.addText.text);
	}

	[Fact]
	public void PromptPricesGuardTheirTrigger() {
		ButtonPromptArea area = promptArea(out Shopkeeper shop);
		area.soulRequirement = 5;
		area.seedRequirement = 3;
		EngineLoop.Step(3);
		inv.AddItem("seed", 2);
		Inventory.GainSoul(10);
		pressAction();
		// The seed price goes first and is not met: nothing is spent, nothing fires.
		Assert.False(area.IsTriggered());
		Assert.Equal(2, inv.GetSeedCount());
		Assert.Equal(10, inv.GetSoulCount());

		inv.AddItem("seed", 3);
		pressAction();
		// Five seeds meet the price of 3. The shop fires and seeds fall to 2, while souls still
		// read 10 at this check.
		Assert.True(shop.IsTriggered());
		Assert.Equal(2, inv.GetSeedCount());
		Assert.Equal(10, inv.GetSoulCount());

		// Souls alone: too few leave the prompt armed.
		ButtonPromptArea dear = promptArea(out Shopkeeper dearShop);
		dear.soulRequirement = 11;
		// The first area is destroyed so only the dearer one answers the action key. Its price of
		// 11 is more than the 10 souls held.
		Object.Destroy(area.gameObject);
		EngineLoop.Step(3);
		pressAction();
		Assert.False(dearShop.IsTriggered());
		Assert.Equal(10, inv.GetSoulCount());
	}

	[Fact]
	public void APaidPromptWithNoTargetUnlocksItsKeyAndRearms() {
		ButtonPromptArea area = promptArea(out Shopkeeper shop);
		// With no target, the area unlocks its key itself. 10 minus 4 leaves 6 souls, and a second
		// later the area is no longer triggered.
		area.target = null;
		area.unlocksKey = "well_paid";
		area.soulRequirement = 4;
		EngineLoop.Step(3);
		Inventory.GainSoul(10);
		pressAction();
		Assert.True(GameSave.GetSaveData().IsKeyUnlocked("well_paid"));
		Assert.Equal(6, inv.GetSoulCount());
		EngineLoop.RunFor(1f);
		Assert.False(area.IsTriggered());
	}

	[Fact]
	public void ItemsAreAddedConsumedAndReloaded() {
		InventoryItem seed = ItemDatabase.instance.GetItem("seed");
		// The stack count is set to 7, above the 5 seeds used here.
		seed.stackCount = 7;
		inv.AddItem("seed", 3);
		Assert.Equal(3, inv.GetItemCount("seed"));
		inv.AddItem(seed, 2);
		Assert.Equal(5, inv.GetItemCount("seed"));
		// An unknown id adds nothing, and the lookup returns null.
		inv.AddItem("no_such_item");
		Assert.Null(inv.GetItem("no_such_item"));

		// Consuming 2 of 5 leaves the save's seed key at 3. Consuming the last 3 removes the item
		// and zeroes both counts.
		inv.ConsumeItem("seed", 2, false);
		Assert.Equal(3, GameSave.GetSaveData().GetCountKey("seed"));
		inv.ConsumeItem("seed", 3);
		Assert.Null(inv.GetItem("seed"));
		Assert.Equal(0, inv.GetItemCount("seed"));
		Assert.Equal(0, GameSave.GetSaveData().GetCountKey("seed"));

		// Load lists only the items with saved counts.
		GameSave.GetSaveData().SetCountKey("stat_melee", 2);
		GameSave.GetSaveData().SetCountKey("currency", 40);
		// Load rebuilds the list from count keys: currency 40 and stat_melee 2 come back, and an
		// item with no count key stays absent.
		inv.Load();
		Assert.Equal(40, inv.GetSoulCount());
		Assert.Equal(2, inv.GetItemCount("stat_melee"));
		Assert.Null(inv.GetItem("upgrade_roll"));

		// New-game defaults leave the saved counts alone, and currency stays listed at zero.
		inv.LoadDefaultValues();
		inv.Load();
		Assert.Equal(40, inv.GetSoulCount());
		GameSave.GetSaveData().SetCountKey("currency", 0);
		// With currency saved at 0 the load still succeeds, and GainSoul with no argument then
		// adds one.
		inv.Load();
		Inventory.GainSoul();
		Assert.Equal(1, inv.GetSoulCount());
	}

}
