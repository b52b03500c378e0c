// Settings (GameConfig, UIMenuOptions, UIOption, UIToggle, UIVolumeSlider, UIResolutionSelect).
using System.IO;
using TheGameWithin;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tests of the options menu, built in code the way a scene lays it out, driven by simulated key
/// presses and direct calls, with results read back from the engine, the sound parameter,
/// GameConfig and the saved config file.
/// </summary>
public class SettingsTests : GameTest {
	// A menu object as a scene holds it: built inactive so that its fields are set before Awake.
	internal static T Make<T>(string name, Transform parent = null) where T : Component {
		GameObject g = new GameObject(name);
		g.SetActive(false);
		g.AddComponent<RectTransform>();
		if (parent) g.transform.SetParent(parent);
		T c = g.AddComponent<T>();
		// Any UIButton subclass built here, including toggles, sliders, the resolution select and
		// prompt options, gets a highlighter child and a TextMeshPro label child.
		if (c is UIButton b) {
			b.highlighter = new GameObject("Highlight");
			b.highlighter.transform.SetParent(g.transform);
			new GameObject("Label").AddComponent<TextMeshProUGUI>().transform.SetParent(g.transform);
		}
		return c;
	}

	/// <summary>
	/// The prompt stays inactive while its Yes and No options are switched on, so their Awake waits
	/// until the prompt itself becomes active; its id is the name the menu is closed by, as in
	/// Close("resolution", false).
	/// </summary>
	internal static UIPrompt Prompt(string id, UIMenu master, Transform parent) {
		UIPrompt p = Make<UIPrompt>("Prompt " + id, parent);
		p.id = id;
		p.master = master;
		p.buttonYes = Make<UIOption>("Yes", p.transform);
		p.buttonNo = Make<UIOption>("No", p.transform);
		p.buttonYes.gameObject.SetActive(true);
		p.buttonNo.gameObject.SetActive(true);
		return p;
	}

	// The options page: fullscreen, vsync and reflections toggles, music and shake sliders, and the resolution choice.
	internal static UIMenuOptions OptionsMenu(Transform parent = null) {
		UIMenuOptions menu = Make<UIMenuOptions>("Options", parent);
		UIToggle Toggle(string id) {
			UIToggle t = Make<UIToggle>("Toggle " + id, menu.transform);
			t.id = id;
			t.master = menu;
			t.toggle = new GameObject("Tick");
			t.toggle.transform.SetParent(t.transform);
			return t;
		}
		// Each slider gets five Image blocks; the tests below find the level never above 5 and
		// never below 0.
		UIVolumeSlider Slider(string id) {
			UIVolumeSlider s = Make<UIVolumeSlider>("Slider " + id, menu.transform);
			s.id = id;
			s.master = menu;
			s.blockContainer = new GameObject("Blocks");
			s.blockContainer.transform.SetParent(s.transform);
			for (int i = 0; i < 5; i++) new GameObject("Block").AddComponent<Image>().transform.SetParent(s.blockContainer.transform);
			return s;
		}
		UIResolutionSelect res = Make<UIResolutionSelect>("Resolution", menu.transform);
		res.master = menu;
		res.itemInfoTextArea = new GameObject("ResText").AddComponent<TextMeshProUGUI>();
		// The grid order fixes the row indices the tests rely on: toggles at 0 to 2, music at 3,
		// shake at 4 and resolution at 5, reached by pressing S or by casting grid[3] and grid[5].
		menu.grid = new UIButton[] { Toggle("fullscreen"), Toggle("vsync"), Toggle("reflections"), Slider("music"), Slider("shake"), res };
		menu.ctxt = new string[menu.grid.Length];
		// A single column of six rows, so each S press moves down one entry.
		menu.columnCount = 1;
		menu.rowCount = menu.grid.Length;
		menu.promptExitToMenu = Prompt("exit_to_title", menu, menu.transform);
		menu.promptExitGame = Prompt("exit_game", menu, menu.transform);
		menu.promptResolution = Prompt("resolution", menu, menu.transform);
		// The entries are switched on only after the grid and prompts exist; the menu itself stays
		// inactive until the caller activates it.
		foreach (UIButton b in menu.grid) b.gameObject.SetActive(true);
		return menu;
	}

	/// <summary>
	/// Three frames held and three released make one complete press that the menu sees once.
	/// </summary>
	static void Press(KeyCode key) {
		Input.SetKey(key, true);
		EngineLoop.Step(3);
		Input.SetKey(key, false);
		EngineLoop.Step(3);
	}

	// Each test starts from the defaults, whatever an earlier one left on the screen.
	static UIMenuOptions OpenOptions() {
		// Screen and GameConfig both start at 1920x1080 fullscreen, so a step left reaches
		// 1600x900 and a step right reaches 2560.
		Screen.SetResolution(1920, 1080, true, 60);
		GameConfig.SetResolution(Screen.currentResolution);
		GameConfig.SetBool("fullscreen", true);
		UIMenuOptions menu = OptionsMenu();
		menu.gameObject.SetActive(true);
		// Focus plus two frames leaves the menu on its first row, the fullscreen toggle, before
		// the first press.
		menu.GainFocus(false);
		EngineLoop.Step(2);
		return menu;
	}

	/// <summary>
	/// The in-memory config is cleared and the screen and vsync are turned back on, so the checks
	/// after a rebuild can pass only if the choices are read back from what was saved.
	/// </summary>
	static void Restart() {
		GameConfig.gameConfig = default;
		Screen.fullScreen = true;
		QualitySettings.vSyncCount = 1;
		EngineLoop.Reset();
		Boot.Build();
		EngineLoop.Step(2);
	}

	[Fact]
	public void ChangedOptionsApplyAndSurviveARestart() {
		UIMenuOptions menu = OpenOptions();

		Press(KeyCode.Space);                                   // fullscreen off
		Assert.False(Screen.fullScreen);
		Press(KeyCode.S);
		Press(KeyCode.Space);                                   // vsync off
		Assert.Equal(0, QualitySettings.vSyncCount);
		Press(KeyCode.S);
		Press(KeyCode.Space);                                   // reflections off
		Assert.False(PlanarRealtimeReflection.configReflections);
		Press(KeyCode.S);
		// The music parameter is the level divided by 5: 4 gives 0.8, and for shake below, 3 gives
		// 0.6.
		Press(KeyCode.A);                                       // music 5 -> 4
		Assert.Equal(0.8f, AkSoundEngine.globalRtpc["SettingsMusicVolume"], 3);
		Press(KeyCode.S);
		Press(KeyCode.A);
		Press(KeyCode.A);                                       // shake 5 -> 3
		Assert.Equal(0.6f, ScreenShake.MasterShake, 3);
		Press(KeyCode.S);
		// Space applies 1600x900 at once and opens the resolution prompt; after ten frames a
		// second Space keeps the choice.
		Press(KeyCode.A);
		Press(KeyCode.Space);                                   // 1920x1080 -> 1600x900, then keep it
		Assert.Equal(1600, Screen.width);
		EngineLoop.Step(10);
		Press(KeyCode.Space);
		Assert.Equal(900, Screen.height);
		// The language is changed last, so the save made by Quit must also carry it.
		DialogueManager.SetLanguage(DialogueManager.Language.French);
		EngineLoop.Quit();

		Restart();
		Assert.False(Screen.fullScreen);
		Assert.Equal(0, QualitySettings.vSyncCount);
		Assert.False(PlanarRealtimeReflection.configReflections);
		Assert.Equal(0.8f, AkSoundEngine.globalRtpc["SettingsMusicVolume"], 3);
		Assert.Equal(0.6f, ScreenShake.MasterShake, 3);
		Assert.Equal(1600, Screen.width);
		Assert.Equal("French", GameConfig.gameConfig.language);
		// The file stores the slider level, 4, not the 0.8 volume.
		Assert.Contains("<musicVolume>4</musicVolume>", File.ReadAllText(Path.Combine(dataPath, "config.xml")));
		DialogueManager.SetLanguage(DialogueManager.Language.English);
		Screen.SetResolution(1920, 1080, true, 60);
	}

	[Fact]
	public void DeclinedResolutionRevertsAndSlidersStopAtTheirEnds() {
		UIMenuOptions menu = OpenOptions();
		UIResolutionSelect res = (UIResolutionSelect)menu.grid[5];
		// Action applies 2560 at once; closing the "resolution" prompt with false puts both the
		// screen and the stored width back to 1920.
		res.Right();
		res.Action();
		Assert.Equal(2560, Screen.width);
		menu.Close("resolution", false);
		Assert.Equal(1920, Screen.width);
		Assert.Equal(1920, GameConfig.GetScreenWidth());

		UIVolumeSlider music = (UIVolumeSlider)menu.grid[3];
		// Right at the top level leaves it at 5; seven Lefts from 5 stop at 0 and set the volume
		// to 0.
		music.Right();
		Assert.Equal(5, GameConfig.GetInt("music"));
		for (int i = 0; i < 7; i++) music.Left();
		Assert.Equal(0, GameConfig.GetInt("music"));
		Assert.Equal(0f, AkSoundEngine.globalRtpc["SettingsMusicVolume"]);
	}

	[Fact]
	public void AMissingOrBrokenConfigGetsDefaults() {
		string path = Path.Combine(dataPath, "config.xml");
		// A truncated file: Load falls back to the defaults (music 5, reflections on) and writes
		// them back to the file.
		File.WriteAllText(path, "<Config><musicVolume>x");
		GameConfig.Load();
		Assert.Equal(5, GameConfig.GetInt("music"));
		Assert.True(GameConfig.GetBool("reflections"));
		Assert.Contains("<musicVolume>5</musicVolume>", File.ReadAllText(path));

		// The flag is set to true first, so the false read from the config by Load is seen.
		InControl.InControlManager.useXInputExternal = true;
		GameConfig.SetBool("xinput", false);
		Assert.False(GameConfig.GetBool("xinput"));
		GameConfig.Load();
		Assert.False(InControl.InControlManager.useXInputExternal);
	}
}
