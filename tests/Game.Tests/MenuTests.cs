// J20: the pause menu, exit to title, the menus' lists of the inventory, and the HUD bars.
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest {
	static void Press(KeyCode key) {
		Input.SetKey(key, true);
		EngineLoop.Step(2);
		Input.SetKey(key, false);
		EngineLoop.Step(2);
	}

	static GameObject Inactive(string name, Transform parent = null) {
		GameObject g = new GameObject(name);
		g.SetActive(false);
		if (parent) g.transform.SetParent(parent);
		return g;
	}

	static T Button<T>(string name, Transform parent) where T : UIButton {
		GameObject g = Inactive(name, parent);
		T b = g.AddComponent<T>();
		b.highlighter = new GameObject("Highlight");
		b.highlighter.transform.SetParent(g.transform);
		return b;
	}

	static UIPrompt Prompt(UIMenu master, string id) {
		UIPrompt prompt = Inactive(id, master.transform).AddComponent<UIPrompt>();
		prompt.buttonYes = Button<UIButton>("Yes", prompt.transform);
		prompt.buttonNo = Button<UIButton>("No", prompt.transform);
		prompt.master = master;
		prompt.id = id;
		return prompt;
	}

	// The pause canvas as the game scene holds it, with the given menus as its pages.
	static UIMenuPauseController PauseMenu(params UIObject[] menus) {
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
		Assert.False(pause.IsPaused());
		Assert.Equal(1f, Time.timeScale);
		Assert.False(PlayerGlobal.instance.InputPaused());
		Assert.False(UI_Control.IsHidden());
		EngineLoop.RunFor(0.3f);
		Assert.False(pause.content.activeSelf);

		// No pause while a cutscene holds the input.
		PlayerGlobal.instance.PauseInput_Cutscene();
		Press(KeyCode.Return);
		Assert.False(pause.IsPaused());
	}

	[Fact]
	public void ExitToTitleLoadsTheTitleScene() {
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

		options.OpenPrompt_ExitToMenu();
		EngineLoop.Step(10);
		Press(KeyCode.Space);
		EngineLoop.RunFor(1f);
		Assert.Equal("Title", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void TheCollectablesMenuListsWhatTheInventoryHolds() {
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
	}

	[Fact]
	public void TheHealthBarFollowsHealth() {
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
}
