// Stat upgrades bought with souls through UIMenuStatUpgrades and its UI_StatUpgrade cells, at Globals' costs.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Menus are built in code as their scenes hold them, opened with GainFocus and driven by key taps:
/// E confirms, W, S and D move, and Escape closes. Prices come from Globals through
/// Inventory.GetCostPerLevel.
/// </summary>
public class UpgradeTests : GameTest {
	/// <summary>
	/// Every UI piece is a new child with a RectTransform added before the component itself.
	/// </summary>
	static T Ui<T>(string name, Transform parent) where T : Component {
		GameObject g = new GameObject(name);
		g.transform.SetParent(parent);
		g.AddComponent<RectTransform>();
		return g.AddComponent<T>();
	}

	static void Highlighter(UIButton b) {
		// Each button gets a plain child object as its highlighter.
		b.highlighter = new GameObject("Highlight");
		b.highlighter.transform.SetParent(b.transform);
	}

	// The upgrade menu as its scene holds it: one cell per stat, the cost, the sold-out text and the yes/no prompt.
	static UIMenuStatUpgrades Menu(params string[] stats) {
		GameObject m = new GameObject("UpgradeMenu");
		m.SetActive(false);
		m.AddComponent<RectTransform>();
		UIMenuStatUpgrades menu = m.AddComponent<UIMenuStatUpgrades>();
		menu.panels = Ui<RectTransform>("Panels", m.transform);
		menu.scaleCurve = AnimationCurve.Linear(0, 0, 1, 1);
		menu.columnCount = 1;
		// One column with a row per stat, so S and W step between stats in the order they are
		// given.
		menu.rowCount = stats.Length;
		menu.soldOutText = Ui<TextMeshProUGUI>("SoldOut", m.transform);
		menu.currencyCost = CostCell(m.transform);
		menu.grid = new UI_StatUpgrade[stats.Length];
		for (int i = 0; i < stats.Length; i++) {
			UI_StatUpgrade cell = Ui<UI_StatUpgrade>(stats[i], menu.panels);
			cell.itemId = stats[i];
			cell.masterMenu = menu;
			Highlighter(cell);
			cell.mainIcon = Ui<Image>("Icon", cell.transform);
			cell.purchaseCurve = AnimationCurve.Linear(0, 0, 1, 0);
			// Each cell has three bar nodes, and AMaxedStatIsSoldOut treats three levels as the
			// maximum.
			cell.barNodes = new Image[3];
			for (int n = 0; n < 3; n++) cell.barNodes[n] = Ui<Image>("Node" + n, cell.transform);
			menu.grid[i] = cell;
		}
		TextAreas(m);
		menu.promptConfirm = Prompt(menu);
		return menu;
	}

	// The one-time upgrade shop as its scene holds it: a row of cells at their own prices, the cost and the yes/no prompt.
	static UIMenuUpgrades Shop(params (string item, int cost)[] cells) {
		GameObject m = new GameObject("UpgradeShop");
		m.SetActive(false);
		m.AddComponent<RectTransform>();
		UIMenuUpgrades menu = m.AddComponent<UIMenuUpgrades>();
		menu.panels = Ui<RectTransform>("Panels", m.transform);
		menu.scaleCurve = AnimationCurve.Linear(0, 0, 1, 1);
		// One row with a column per cell, so D steps right to the next upgrade.
		menu.columnCount = cells.Length;
		menu.rowCount = 1;
		menu.currencyCost = CostCell(m.transform);
		menu.grid = new UI_UpgradeCell[cells.Length];
		for (int i = 0; i < cells.Length; i++) {
			UI_UpgradeCell cell = Ui<UI_UpgradeCell>(cells[i].item, menu.panels);
			cell.itemId = cells[i].item;
			cell.currencyCost = cells[i].cost;
			cell.masterMenu = menu;
			Highlighter(cell);
			cell.iconUp = Ui<Image>("Up", cell.transform);
			cell.iconTick = Ui<Image>("Tick", cell.transform);
			cell.purchaseCurve = AnimationCurve.Linear(0, 0, 1, 0);
			menu.grid[i] = cell;
		}
		TextAreas(m);
		menu.promptConfirm = Prompt(menu);
		return menu;
	}

	static UICollectableCell CostCell(Transform parent) {
		UICollectableCell cost = Ui<UICollectableCell>("Cost", parent);
		// The id "currency" is the item that AddItem("currency", …) fills, and the counter text
		// shows the highlighted cell's price.
		cost.itemId = "currency";
		cost.counter = Ui<TextMeshProUGUI>("Counter", cost.transform);
		Highlighter(cost);
		return cost;
	}

	// The item name and info texts that every cell of a menu writes.
	static void TextAreas(GameObject m) {
		TMP_Text info = Ui<TextMeshProUGUI>("Info", m.transform), title = Ui<TextMeshProUGUI>("Name", m.transform);
		// Runs after all cells exist, so every UICollectableCell under the menu, inactive ones
		// included, gets the same info and name texts.
		foreach (UICollectableCell c in m.GetComponentsInChildren<UICollectableCell>(true)) {
			c.itemInfoTextArea = info;
			c.itemNameTextArea = title;
		}
	}

	static UIPrompt Prompt(UIMenu menu) {
		UIPrompt prompt = Ui<UIPrompt>("Prompt", menu.transform);
		// The prompt starts inactive, and tests read its activeSelf to see whether a purchase was
		// offered.
		prompt.gameObject.SetActive(false);
		prompt.master = menu;
		prompt.id = "confirm";
		prompt.buttonYes = Ui<UIButton>("UI_YES", prompt.transform);
		prompt.buttonNo = Ui<UIButton>("UI_NO", prompt.transform);
		Highlighter(prompt.buttonYes);
		Highlighter(prompt.buttonNo);
		return prompt;
	}

	static void Tap(KeyCode key) {
		// Three frames held and three released, so both the press and its release are seen before
		// anything else runs.
		Input.SetKey(key, true);
		EngineLoop.Step(3);
		Input.SetKey(key, false);
		EngineLoop.Step(3);
	}

	static UIMenuStatUpgrades Open(params string[] stats) {
		UIMenuStatUpgrades menu = Menu(stats);
		menu.GainFocus();
		// Half a second lets the menu finish opening before any keys are sent.
		EngineLoop.RunFor(0.5f);
		return menu;
	}

	// Confirm on the highlighted cell, then yes on the prompt.
	static void Buy() {
		Tap(KeyCode.E);
		// The 0.3 s waits let the prompt come up after the first E and close after the yes.
		EngineLoop.RunFor(0.3f);
		Tap(KeyCode.E);
		EngineLoop.RunFor(0.3f);
	}

	[Fact]
	public void SoulsBuyAStatLevelAtItsCost() {
		Inventory.instance.AddItem("currency", 40, true);
		UIMenuStatUpgrades menu = Open("stat_melee", "stat_haste");
		Assert.True(PlayerGlobal.instance.IsInputPausedCutscene());
		// With 40 souls, the first melee level costs 10.
		Assert.Equal("10", menu.currencyCost.counter.text);
		Buy();
		// 40 − 10 = 30 souls. Melee level 1 gives a 1.2 damage modifier, and the cell's next level
		// shows 25.
		Assert.Equal(30, Inventory.instance.GetSoulCount());
		Assert.Equal(1, menu.grid[0].GetCurrentLevel());
		Assert.Equal(1.2f, Inventory.GetMeleeDamageModifier(), 3);
		Assert.Equal("25", menu.currencyCost.counter.text);
		Assert.Equal(1, GameSave.GetSaveData().GetCountKey("total_player_level"));

		// The next row: haste, bought at its own level's cost.
		Tap(KeyCode.S);
		Assert.Equal("10", menu.currencyCost.counter.text);
		Buy();
		Assert.Equal(20, Inventory.instance.GetSoulCount());
		Assert.Equal(1.1f, Inventory.GetSpeedModifier(), 3);
		// Haste's level 0 costs 10, leaving 20, and with two levels bought the player level reads
		// 3.
		Assert.Equal(3, Inventory.GetPlayerLevel());

		// Melee's second level costs 25: more than is left, so no prompt and no sale.
		Tap(KeyCode.W);
		Buy();
		// 25 > 20, so the confirm tap opens no prompt and the second E does nothing.
		Assert.False(menu.promptConfirm.gameObject.activeSelf);
		Assert.Equal(20, Inventory.instance.GetSoulCount());
		Assert.Equal(1, menu.grid[0].GetCurrentLevel());

		Tap(KeyCode.Escape);
		EngineLoop.RunFor(0.5f);
		Assert.False(menu.gameObject.activeSelf);
		// Escape closes the menu within 0.5 s and gives input back.
		Assert.False(PlayerGlobal.instance.IsInputPausedCutscene());
	}

	[Fact]
	public void TheUpgradeShopSellsEachUpgradeOnceForItsPriceAndSoulsCountAgainAfterZero() {
		Inventory.instance.AddItem("currency", 30, true);
		UIMenuUpgrades shop = Shop(("upgrade_roll", 30), ("upgrade_bomb", 50));
		shop.GainFocus();
		EngineLoop.RunFor(0.5f);
		Assert.Equal("30", shop.currencyCost.counter.text);
		Buy();
		Assert.Equal(0, Inventory.instance.GetSoulCount());
		Assert.Equal(1, Inventory.instance.GetItemCount("upgrade_roll"));
		Assert.True(shop.grid[0].IsPurchased());
		// 30 − 30 leaves 0 souls, and a bought cell hides the cost display.
		Assert.False(shop.currencyCost.gameObject.activeSelf);

		// The bomb upgrade costs more than is left: the prompt's yes sells nothing.
		Tap(KeyCode.D);
		// Moving to the bomb cell shows the cost again, at 50.
		Assert.Equal("50", shop.currencyCost.counter.text);
		Buy();
		Assert.False(shop.grid[1].IsPurchased());
		Assert.Equal(0, Inventory.instance.GetItemCount("upgrade_bomb"));

		// Souls gained after spending the last one count again.
		Inventory.GainSoul(5);
		Assert.Equal(5, Inventory.instance.GetSoulCount());
	}

	[Fact]
	public void AMaxedStatIsSoldOut() {
		Inventory.instance.AddItem("currency", 500, true);
		// Three stat_magic items put the stat at its maximum before the menu opens.
		Inventory.instance.AddItem("stat_magic", 3, true);
		UIMenuStatUpgrades menu = Open("stat_magic");
		Assert.True(menu.grid[0].IsMax());
		Assert.True(menu.soldOutText.gameObject.activeSelf);
		Assert.False(menu.currencyCost.gameObject.activeSelf);
		Buy();
		Assert.False(menu.promptConfirm.gameObject.activeSelf);
		// Calling Purchase directly on the maxed cell also leaves both the souls and the item
		// count unchanged.
		menu.grid[0].Purchase();
		Assert.Equal(500, Inventory.instance.GetSoulCount());
		Assert.Equal(3, Inventory.instance.GetItemCount("stat_magic"));
	}

	[Fact]
	public void CostsFollowTheTableRepeatItsLastAndElseTheFormula() {
		Assert.Equal(10, Inventory.GetCostPerLevel(0));
		// Table lookups: level 0 costs 10, level 4 costs 150, and level 9, past the table's end,
		// repeats its last value of 150.
		Assert.Equal(150, Inventory.GetCostPerLevel(4));
		Assert.Equal(150, Inventory.GetCostPerLevel(9));
		// With an empty table the cost follows 10 + 50 × level, so level 3 gives 160.
		Globals.instance.upgradeCostPerLevel = new int[0];
		Assert.Equal(10 + 50 * 3, Inventory.GetCostPerLevel(3));
	}

	[Fact]
	public void TheUpgraderOpensItsMenuAfterItsSpeechAndWritesWhenItCloses() {
		Inventory.instance.AddItem("currency", 40, true);
		UIMenuStatUpgrades menu = Menu("stat_dexterity");
		GameObject banker = new GameObject("Banker");
		Animator anim = banker.AddComponent<Animator>();
		AILookAtIK look = banker.AddComponent<AILookAtIK>();
		NPC_Upgrader npc = banker.AddComponent<NPC_Upgrader>();
		npc.menu = menu;
		npc.bankerAnimator = anim;
		EngineLoop.Step(2);
		// SpeechStarted makes the banker always look at the player, and SpeechComplete opens the
		// menu.
		npc.SpeechStarted();
		Assert.True(look.alwaysLookAtPlayer);
		npc.SpeechComplete();
		EngineLoop.RunFor(0.5f);
		Assert.True(menu.gameObject.activeSelf);
		Assert.True(PlayerGlobal.instance.IsInputPausedCutscene());
		Buy();
		// Dexterity level 1 lowers its modifier to 0.95.
		Assert.Equal(0.95f, Inventory.GetDexterityModifier(), 3);
		Tap(KeyCode.Escape);
		EngineLoop.RunFor(0.5f);
		Assert.False(menu.gameObject.activeSelf);
		Assert.False(look.alwaysLookAtPlayer);
		// Closing the menu ends the look-at and sets the animator's write flag.
		Assert.True(anim.GetBool("write"));
	}
}
