// The pause menu, exit to title, the menus' lists of the inventory, the HUD bars, prompts, boss text and area names.
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The facts build each menu from bare components, hang it under the pause controller from
/// PauseMenu, open it with Return and move through it with Press.
/// </summary>
public class MenuTests : GameTest {
	/// <summary>
	/// Two frames held and two released, so each call counts as a single press and gives the menus
	/// time to react.
	/// </summary>
	static void Press(KeyCode key) {
		Input.SetKey(key, true);
		EngineLoop.Step(2);
		Input.SetKey(key, false);
		EngineLoop.Step(2);
	}

	/// <summary>
	/// The object is returned inactive so that callers can set fields before it wakes.
	/// </summary>
	static GameObject Inactive(string name, Transform parent = null) {
		GameObject g = new GameObject(name);
		g.SetActive(false);
		if (parent) g.transform.SetParent(parent);
		return g;
	}

	/// <summary>
	/// The highlighter is a child object; the facts read its activeSelf to tell which button is
	/// selected.
	/// </summary>
	static T Button<T>(string name, Transform parent) where T : UIButton {
		GameObject g = Inactive(name, parent);
		T b = g.AddComponent<T>();
		b.highlighter = new GameObject("Highlight");
		b.highlighter.transform.SetParent(g.transform);
		return b;
	}

	/// <summary>
	/// The prompt keeps its yes and no buttons, its owning menu and its id; it stays inactive.
	/// </summary>
	static UIPrompt Prompt(UIMenu master, string id) {
		UIPrompt prompt = Inactive(id, master.transform).AddComponent<UIPrompt>();
		prompt.buttonYes = Button<UIButton>("Yes", prompt.transform);
		prompt.buttonNo = Button<UIButton>("No", prompt.transform);
		prompt.master = master;
		prompt.id = id;
		return prompt;
	}

	// An item cell of a menu page: its count, its icon and the highlight.
	static T Cell<T>(string id, UIObject menu) where T : UICollectableCell {
		// The cell uses its menu's text areas and has an empty disableOnActive; it is activated
		// only after all its fields are set, while the menu stays inactive until the pause canvas
		// wakes.
		T c = Button<T>(id, menu.transform);
		c.itemId = id;
		c.masterMenu = menu;
		c.itemInfoTextArea = menu.itemInfoTextArea;
		c.itemNameTextArea = menu.itemNameTextArea;
		c.counter = new GameObject("Count").AddComponent<TextMeshProUGUI>();
		c.contentRenderer = new GameObject("Icon");
		c.disableOnActive = new GameObject[0];
		c.gameObject.SetActive(true);
		return c;
	}

	static T Page<T>(string name) where T : UIMenu {
		// An inactive menu page that has its info and name text areas.
		T menu = Inactive(name).AddComponent<T>();
		menu.itemInfoTextArea = new GameObject("Info").AddComponent<TextMeshProUGUI>();
		menu.itemNameTextArea = new GameObject("Name").AddComponent<TextMeshProUGUI>();
		return menu;
	}

	// The pause canvas as the game scene holds it, with the given menus as its pages.
	static UIMenuPauseController PauseMenu(params UIObject[] menus) {
		// The content starts inactive and holds the panels' RectTransform. The curves are linear,
		// the tween lasts 0.2 s, and there are no tabs; the menus are moved under the content
		// before the canvas is activated.
		GameObject g = Inactive("PauseMenu");
		UIMenuPauseController pause = g.AddComponent<UIMenuPauseController>();
		pause.content = Inactive("Content", g.transform);
		pause.panels = pause.content.AddComponent<RectTransform>();
		pause.bgBars = new GameObject("Bars").AddComponent<Image>();
		pause.scaleCurve = pause.fadeCurve = AnimationCurve.Linear(0, 0, 1, 1);
		pause.tweenTime = 0.2f;
		pause.menus = menus;
		pause.tabs = new UITab[0];
		foreach (UIObject m in menus) m.transform.SetParent(pause.content.transform);
		g.SetActive(true);
		return pause;
	}

	[Fact]
	public void PauseStopsPlayAndResumesIt() {
		// Return pauses play: time scale 0, input paused, HUD hidden, page shown, and ten frames
		// of D do not move the player.
		UIMenu page = Inactive("Page").AddComponent<UIMenu>();
		UIMenuPauseController pause = PauseMenu(page);
		EngineLoop.Step(2);
		Press(KeyCode.Return);
		Assert.True(pause.IsPaused());
		Assert.Equal(0f, Time.timeScale);
		Assert.True(PlayerGlobal.instance.InputPaused());
		Assert.True(UI_Control.IsHidden());
		Assert.True(page.gameObject.activeSelf);
		Vector3 p = player.transform.position;
		Input.SetKey(KeyCode.D, true);
		EngineLoop.Step(10);
		Input.SetKey(KeyCode.D, false);
		Assert.Equal(p, player.transform.position);

		Press(KeyCode.Return);
		// A second Return restores all of this; after 0.3 s, longer than the 0.2 s tween, the
		// content is switched off.
		Assert.False(pause.IsPaused());
		Assert.Equal(1f, Time.timeScale);
		Assert.False(PlayerGlobal.instance.InputPaused());
		Assert.False(UI_Control.IsHidden());
		EngineLoop.RunFor(0.3f);
		Assert.False(pause.content.activeSelf);

		// No pause while a cutscene holds the input.
		PlayerGlobal.instance.PauseInput_Cutscene();
		// Input held for a cutscene refuses the pause.
		Press(KeyCode.Return);
		Assert.False(pause.IsPaused());
	}

	[Fact]
	public void ExitToTitleLoadsTheTitleScene() {
		// "Title" is added to the build scenes so that it can be loaded; the fader object with an
		// Image gives the exit a UIFader. The options page has one exit button and its three
		// prompts.
		SceneManager.buildScenes.Add("Title");
		GameSceneManager.instance.titleScene = "Title";
		new GameObject("Fader").AddComponent<Image>().gameObject.AddComponent<UIFader>();
		GameObject o = Inactive("Options");
		TheGameWithin.UIMenuOptions options = o.AddComponent<TheGameWithin.UIMenuOptions>();
		options.grid = new UIButton[] { Button<UIButton>("ExitToTitle", o.transform) };
		options.ctxt = new[] { "ctxt_exit" };
		options.promptExitToMenu = Prompt(options, "exit_to_title");
		options.promptExitGame = Prompt(options, "exit_game");
		options.promptResolution = Prompt(options, "resolution");
		UIMenuPauseController pause = PauseMenu(options);
		EngineLoop.Step(2);
		Press(KeyCode.Return);
		Assert.True(options.HasControl());

		// The exit prompt opens, ten frames pass, Space confirms it, and one second later the
		// active scene is "Title".
		options.OpenPrompt_ExitToMenu();
		EngineLoop.Step(10);
		Press(KeyCode.Space);
		EngineLoop.RunFor(1f);
		Assert.Equal("Title", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void TheCollectablesMenuListsWhatTheInventoryHolds() {
		// Two heart shards are held, so that cell shows "2" and its icon. "truthtablet_7" is not
		// held, so its icon stays off, and neither text area is set right-to-left.
		Inventory.instance.AddItem("heart_shard", 2);
		GameObject m = Inactive("Collectables");
		UIMenuCollectables menu = m.AddComponent<UIMenuCollectables>();
		menu.itemInfoTextArea = new GameObject("Info").AddComponent<TextMeshProUGUI>();
		menu.itemNameTextArea = new GameObject("Name").AddComponent<TextMeshProUGUI>();
		UICollectableCell[] cells = new UICollectableCell[2];
		string[] ids = { "heart_shard", "truthtablet_7" };
		for (int i = 0; i < 2; i++) {
			cells[i] = Button<UICollectableCell>(ids[i], m.transform);
			cells[i].itemId = ids[i];
			cells[i].masterMenu = menu;
			cells[i].counter = new GameObject("Count").AddComponent<TextMeshProUGUI>();
			cells[i].contentRenderer = new GameObject("Icon");
			cells[i].disableOnActive = new GameObject[0];
			cells[i].gameObject.SetActive(true);
		}
		PauseMenu(menu);
		EngineLoop.Step(2);
		Press(KeyCode.Return);
		Assert.True(menu.HasControl());
		Assert.Equal("2", cells[0].counter.text);
		Assert.True(cells[0].contentRenderer.activeSelf);
		Assert.False(cells[1].contentRenderer.activeSelf);
		Assert.False(menu.itemNameTextArea.isRightToLeftText);
		Assert.False(menu.itemInfoTextArea.isRightToLeftText);
	}

	[Fact]
	public void TheHealthBarFollowsHealth() {
		// Three health gives three charges on the bar; one hit from the right drops it to two, and
		// HealToFull brings it back to three.
		DamageablePlayer health = player.GetComponent<DamageablePlayer>();
		UIHealthEnergyBar bar = UIHealthEnergyBar.instance;
		Assert.Equal(3f, health.GetCurrentHealth());
		Assert.Equal(3, bar.GetChargeCount());
		health.ReceiveDamage(1, 0, player.transform.position + Vector3.right, player.transform.position);
		EngineLoop.Step(2);
		Assert.Equal(2, bar.GetChargeCount());
		health.HealToFull();
		EngineLoop.Step(2);
		Assert.Equal(3, bar.GetChargeCount());
	}

	[Fact]
	public void TheInventoryMenuListsItsCellsAndMovesBetweenThem() {
		// With 3 shards the limited cell shows "3/4". The soul that is not held hides its icon,
		// and the first soul is selected on opening.
		Inventory.instance.AddItem("heart_shard", 3);
		UIMenuInventory menu = Page<UIMenuInventory>("Inventory");
		string[] souls = { "truth_sword", "truthtablet_7", "arrow_shard" };
		menu.bossSouls = new UIButton[3];
		for (int i = 0; i < 3; i++) menu.bossSouls[i] = Cell<UICollectableCell>(souls[i], menu);
		UICollectableCellLimited hp = Cell<UICollectableCellLimited>("heart_shard", menu);
		menu.hpTracker = hp;
		menu.apTracker = Cell<UICollectableCellLimited>("arrow_shard", menu);
		PauseMenu(menu);
		EngineLoop.Step(2);
		Press(KeyCode.Return);
		Assert.True(menu.HasControl());
		Assert.Equal("3/4", hp.counter.text);
		Assert.True(hp.contentRenderer.activeSelf);
		Assert.False(((UICollectableCell)menu.bossSouls[1]).contentRenderer.activeSelf);
		Assert.True(menu.bossSouls[0].highlighter.activeSelf);

		// Right, right, down to the arrow tracker, left to the heart tracker, up back to the first.
		UIButton[] path = { menu.bossSouls[1], menu.bossSouls[2], menu.apTracker, menu.hpTracker, menu.bossSouls[0] };
		// Each press must light only its target; the loop also checks that the cell before it goes
		// dark.
		KeyCode[] keys = { KeyCode.D, KeyCode.D, KeyCode.S, KeyCode.A, KeyCode.W };
		for (int i = 0; i < keys.Length; i++) {
			Press(keys[i]);
			Assert.True(path[i].highlighter.activeSelf);
			if (i > 0) Assert.False(path[i - 1].highlighter.activeSelf);
		}

		// A whole heart's shards hide the counter; holding back unpauses.
		GameSave.GetSaveData().SetCountKey("heart_shard_complete", 2);
		// With "heart_shard_complete" at 2, UpdateValues hides the counter; Q then ends the pause.
		hp.UpdateValues();
		Assert.False(hp.counter.gameObject.activeSelf);
		Press(KeyCode.Q);
		Assert.False(UIMenuPauseController.instance.IsPaused());
	}

	[Fact]
	public void TheWeaponsMenuShowsStatsAndEquipsTheChosenWeapon() {
		// The truth sword is made a right-hand weapon using the sword's prefab, so that both can
		// be held. The plain sword is equipped, and the grid is three cells in one row.
		InventoryItem truth = ItemDatabase.instance.GetItem("truth_sword");
		truth.itemType = InventoryItem.Type.EquipRightHand;
		truth.prefab = ItemDatabase.instance.GetItem("sword").prefab;
		Inventory.instance.AddItem("sword");
		Inventory.instance.AddItem("truth_sword");
		PlayerEquipment.instance.SetRightHandWeapon("sword");
		UIMenuWeapons menu = Page<UIMenuWeapons>("Weapons");
		menu.columnCount = 3;
		menu.rowCount = 1;
		menu.statWindow = new GameObject("Stats");
		menu.statDamage = new GameObject("Damage").AddComponent<TextMeshProUGUI>();
		menu.statSpeed = new GameObject("Speed").AddComponent<TextMeshProUGUI>();
		menu.statRange = new GameObject("Range").AddComponent<TextMeshProUGUI>();
		menu.statSwings = new GameObject("Swings").AddComponent<TextMeshProUGUI>();
		UIWeaponCell[] cells = new UIWeaponCell[3];
		string[] ids = { "sword", "truth_sword", "truthtablet_7" };
		for (int i = 0; i < 3; i++) {
			cells[i] = Cell<UIWeaponCell>(ids[i], menu);
			cells[i].lockedInHighlighter = new GameObject("Locked");
		}
		menu.grid = cells;
		PauseMenu(menu);
		EngineLoop.Step(2);
		Press(KeyCode.Return);
		Assert.True(menu.HasControl());
		// The saved weapon is highlighted, locked in and its stats shown.
		Assert.True(cells[0].highlighter.activeSelf);
		// The sword's stats show damage "1" and swings "3"; the third cell, not held, hides its
		// icon.
		Assert.True(cells[0].lockedInHighlighter.activeSelf);
		Assert.Equal("1", menu.statDamage.text);
		Assert.Equal("3", menu.statSwings.text);
		Assert.False(cells[2].contentRenderer.activeSelf);

		// D selects the truth sword and its description; E equips it and saves it, and the
		// locked-in mark moves to it.
		Press(KeyCode.D);
		Assert.True(cells[1].highlighter.activeSelf);
		Assert.False(cells[0].highlighter.activeSelf);
		Assert.StartsWith("truth_sword_desc", menu.itemInfoTextArea.text);
		Press(KeyCode.E);
		Assert.Equal("truth_sword", PlayerEquipment.instance.GetRightHandWeapon().id);
		Assert.Equal("truth_sword", GameSave.GetSaveData().GetWeaponId());
		Assert.True(cells[1].lockedInHighlighter.activeSelf);
		Assert.False(cells[0].lockedInHighlighter.activeSelf);

		// A weapon not held hides the stats and is not equipped; left from the first wraps to the last.
		Press(KeyCode.D);
		// The cell that is not held hides the stat window, and E leaves the weapon unchanged; D
		// from the last cell wraps to the first and shows the stats again, and A from the first
		// goes to the last.
		Assert.False(menu.statWindow.activeSelf);
		Press(KeyCode.E);
		Assert.Equal("truth_sword", PlayerEquipment.instance.GetRightHandWeapon().id);
		Press(KeyCode.D);
		Assert.True(cells[0].highlighter.activeSelf);
		Assert.True(menu.statWindow.activeSelf);
		Press(KeyCode.A);
		Assert.True(cells[2].highlighter.activeSelf);
	}

	// The HUD's arrow charge bar with its node prefab; the bow builds it when it is equipped.
	static UIArrowChargeBar ChargeBar() {
		// The node lives under Boot.prefabs with an icon and a highlighted icon; equipping "arrow"
		// in the left hand is what makes the bar build its nodes.
		GameObject node = new GameObject("ChargeNode");
		node.transform.SetParent(Boot.prefabs.transform);
		UIArrowChargeNode n = node.AddComponent<UIArrowChargeNode>();
		n.icon = new GameObject("Icon").AddComponent<Image>();
		n.icon.gameObject.AddComponent<RectTransform>();
		n.icon.transform.SetParent(node.transform);
		n.highlightedIcon = new GameObject("Highlighted").AddComponent<Image>();
		n.highlightedIcon.transform.SetParent(node.transform);
		n.curve = AnimationCurve.Linear(0, 0, 1, 1);
		n.color = Color.white;
		UIArrowChargeBar bar = new GameObject("ArrowChargeBar").AddComponent<UIArrowChargeBar>();
		bar.arrowChargeNodePrefab = node;
		PlayerEquipment.instance.SetLeftHandWeapon("arrow");
		EngineLoop.Step(2);
		return bar;
	}

	/// <summary>
	/// Reads each node's charge in child order, from first to last.
	/// </summary>
	static float[] Nodes(UIArrowChargeBar bar) {
		UIArrowChargeNode[] nodes = bar.GetComponentsInChildren<UIArrowChargeNode>();
		float[] charges = new float[nodes.Length];
		for (int i = 0; i < nodes.Length; i++) charges[i] = nodes[i].GetCharge();
		return charges;
	}

	[Fact]
	public void TheArrowChargeBarFollowsTheEnergy() {
		// Four full nodes; two single losses empty the last two, and after 0.3 s the last icon's
		// scale is zero while the first stays at one.
		UIArrowChargeBar bar = ChargeBar();
		Assert.Equal(new float[] { 1, 1, 1, 1 }, Nodes(bar));
		bar.LoseCharge(1);
		bar.LoseCharge(1);
		EngineLoop.RunFor(0.3f);
		UIArrowChargeNode[] nodes = bar.GetComponentsInChildren<UIArrowChargeNode>();
		Assert.Equal(new float[] { 1, 1, 0, 0 }, Nodes(bar));
		Assert.Equal(Vector3.zero, nodes[3].icon.transform.localScale);
		Assert.Equal(Vector3.one, nodes[0].icon.transform.localScale);
		// The node the next shot spends is highlighted.
		Assert.True(nodes[1].highlightedIcon.gameObject.activeSelf);
		// A loss of 3 with 2 held spends nothing; GainCharge then refills the third node.
		Assert.False(nodes[0].highlightedIcon.gameObject.activeSelf);
		// More than is held is not spent.
		bar.LoseCharge(3);
		Assert.Equal(2f, bar.GetChargeCount());
		bar.GainCharge();
		Assert.Equal(new float[] { 1, 1, 1, 0 }, Nodes(bar));

		// Extra charges (at most two) widen the bar and keep its fill: 3 of 4 becomes 4.5 of 6.
		GameSave.GetSaveData().SetCountKey("extra_arrow_charges", 5);
		// The save asks for 5 extra charges, and equipping the bow again rebuilds the bar with
		// only two more: six nodes.
		PlayerEquipment.instance.SetLeftHandWeapon("arrow");
		EngineLoop.Step(2);
		Assert.Equal(new float[] { 1, 1, 1, 1, 1, 0 }, Nodes(bar));
		Assert.Equal(4.5f, bar.GetChargeCount());
	}

	// A prompt area away from the player, with a place name beneath it and the button prompt prefab.
	static ButtonPromptArea PromptArea(Vector3 at, out TMP_Text placeName) {
		// The 3-unit trigger box stands at the given point with the "ctx_upgrades_buy" prompt and
		// a ButtonTarget; the place-name text is a child of the area.
		GameObject prefab = ButtonPromptPrefab();
		GameObject g = new GameObject("Prompt");
		g.transform.position = at;
		BoxCollider box = g.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(3f, 3f, 3f);
		ButtonPromptArea area = g.AddComponent<ButtonPromptArea>();
		area.buttonPromptPrefab = prefab;
		area.buttonPos = g.transform;
		area.prompt = "ctx_upgrades_buy";
		area.target = g.AddComponent<ButtonTarget>();
		area.outTween = AnimationCurve.Linear(0, 1, 1, 0);
		placeName = new GameObject("PlaceName").AddComponent<TextMeshProUGUI>();
		placeName.transform.SetParent(g.transform);
		return area;
	}

	[Fact]
	public void APromptShowsWhileThePlayerStandsInItsArea() {
		// At 10 units along x the player is outside the box; the prompt is spawned at once, but
		// its contents stay hidden.
		Vector3 start = player.transform.position;
		PromptArea(start + new Vector3(10, 0, 0), out TMP_Text placeName);
		EngineLoop.Step(3);
		ButtonPrompt button = GameObject.Find("ButtonPrompt(Clone)").GetComponent<ButtonPrompt>();
		GameObject contents = button.transform.GetChild(0).gameObject;
		Assert.False(contents.activeSelf);
		Assert.NotEqual("", button.textPrompt.text);

		// Inside the box, 0.3 s brings the contents up at full scale, and after one more second
		// the place name is opaque, to one decimal.
		player.transform.position = start + new Vector3(10, 0, 0);
		EngineLoop.RunFor(0.3f);
		Assert.True(contents.activeSelf);
		Assert.Equal(new Vector3(1, 1, 1), button.transform.localScale);
		EngineLoop.RunFor(1f);
		Assert.Equal(1f, placeName.color.a, 1);

		// Paused input hides it though the player stays; it comes back when input resumes.
		PlayerGlobal.instance.PauseInput();
		// Paused input hides the contents within 0.3 s, and unpausing shows them again.
		EngineLoop.RunFor(0.3f);
		Assert.False(contents.activeSelf);
		PlayerGlobal.instance.UnPauseInput();
		EngineLoop.RunFor(0.3f);
		Assert.True(contents.activeSelf);

		// Leaving the box hides the prompt, and the place name fades to zero within a second.
		player.transform.position = start;
		EngineLoop.RunFor(0.3f);
		Assert.False(contents.activeSelf);
		EngineLoop.RunFor(1f);
		Assert.True(placeName.color.a <= 0f);
	}

	/// <summary>
	/// With a 0.2 s delay, 0.5 s in, 1 s held and 0.5 s out, the name is fully shown from 0.7 s to
	/// 1.7 s and gone by 2.2 s.
	/// </summary>
	static AreaName Area(BaseKey key) {
		GameObject g = Inactive("AreaName");
		new GameObject("Text").AddComponent<TextMeshProUGUI>().transform.SetParent(g.transform);
		AreaName area = g.AddComponent<AreaName>();
		area.key = key;
		area.delay = 0.2f;
		area.fadeInTime = 0.5f;
		area.sustainTime = 1f;
		area.fadeOutTime = 0.5f;
		g.SetActive(true);
		return area;
	}

	[Fact]
	public void AreaNameFadesInHoldsAndFadesOut() {
		// At 0.15 s the area is already recorded as lastShown, but still transparent within its
		// delay. At 0.75 s it is full, at 1.65 s still full, and at 2.35 s it has faded out.
		AreaName area = Area(null);
		TMP_Text text = area.GetComponentInChildren<TMP_Text>();
		EngineLoop.RunFor(0.15f);
		Assert.Equal(area, AreaName.lastShown);
		Assert.Equal(0f, text.alpha);
		EngineLoop.RunFor(0.6f);
		Assert.True(text.alpha >= 1f);
		EngineLoop.RunFor(0.9f);
		Assert.True(text.alpha >= 1f);
		EngineLoop.RunFor(0.7f);
		Assert.True(text.alpha <= 0f);
	}

	[Fact]
	public void AreaNameWaitsForItsKeyAndPauseCutsItShort() {
		// While its key is locked, the name stays hidden and is not recorded. Once the key
		// unlocks, it is full within a second; Pause clears lastShown, and 0.6 s, longer than the
		// 0.5 s fade-out, is enough to hide it.
		BaseKey key = new GameObject("Key").AddComponent<BaseKey>();
		AreaName area = Area(key);
		TMP_Text text = area.GetComponentInChildren<TMP_Text>();
		EngineLoop.RunFor(1f);
		Assert.Equal(0f, text.alpha);
		Assert.Null(AreaName.lastShown);

		key.Unlock();
		EngineLoop.RunFor(1f);
		Assert.True(text.alpha >= 1f);
		UIMenuPauseController pause = PauseMenu(Inactive("Page").AddComponent<UIMenu>());
		EngineLoop.Step(2);
		pause.Pause();
		Assert.Null(AreaName.lastShown);
		EngineLoop.RunFor(0.6f);
		Assert.True(text.alpha <= 0f);
	}

	[Fact]
	public void BossTextShowsItsTextShakingAroundItsPlace() {
		// Counts earlier "BossText" posts so that only this object's post is checked: exactly one
		// on waking and none over the next ten frames. Each frame the title must stay within 2% of
		// the screen width of (400, 300) and move at least once.
		int posted = AkSoundEngine.posted.FindAll(e => e == "BossText").Count;
		GameObject g = Inactive("BossText");
		BossText boss = g.AddComponent<BossText>();
		boss.textObj = Inactive("Title", g.transform);
		boss.textObj.transform.position = new Vector3(400, 300, 0);
		boss.textShakeIntensity = 10f;
		g.SetActive(true);
		EngineLoop.Step(1);
		Assert.True(boss.textObj.activeSelf);
		Assert.Equal(posted + 1, AkSoundEngine.posted.FindAll(e => e == "BossText").Count);
		bool moved = false;
		for (int i = 0; i < 10; i++) {
			EngineLoop.Step(1);
			Vector3 p = boss.textObj.transform.position;
			Assert.True(Vector3.Distance(p, new Vector3(400, 300, 0)) < Screen.width * 0.02f);
			moved |= p != new Vector3(400, 300, 0);
		}
		Assert.True(moved);
		Assert.Equal(posted + 1, AkSoundEngine.posted.FindAll(e => e == "BossText").Count);
	}
}
