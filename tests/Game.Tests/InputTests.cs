// Input and key bindings through Buttons, the key-binding menu, ControllerIcons and GameText.
using InControl;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// These tests press keys, mouse buttons and pad controls through the engine's input, step frames,
/// and read back Buttons and what menus and texts show.
/// </summary>
public class InputTests : GameTest {
	// Frames are shorter than the fixed step, so two frames hold at least one FixedUpdate.
	static void Press(KeyCode key, bool down = true) {
		Input.SetKey(key, down);
		EngineLoop.Step(2);
	}

	// Steps single frames until the fixed step has seen the key; true if it was a tap then.
	static bool TapSeen(KeyCode key, string id) {
		Input.SetKey(key, true);
		// TapSeen returns false if the key is not seen as held within three frames.
		for (int i = 0; i < 3 && !Buttons.Held(id); i++) EngineLoop.Step();
		return Buttons.Tapped(id);
	}

	// A key-binding sub-menu with one item for the action id in the column of that kind of binding, as the options scene holds it.
	static UIItemKeybind KeybindMenu(string bindId, out UIMenu_KeybindSubMenu menu, BindingSourceType bindingType = BindingSourceType.KeyBindingSource) {
		GameObject m = new GameObject("KeyboardSubMenu");
		menu = m.AddComponent<UIMenu_KeybindSubMenu>();
		GameObject i = new GameObject("Bind " + bindId);
		// The item stays inactive while bindId, bindingType, parent and text are filled in, so it
		// starts with all of them set.
		i.SetActive(false);
		i.transform.SetParent(m.transform);
		UIItemKeybind item = i.AddComponent<UIItemKeybind>();
		item.highlighter = new GameObject("Highlight");
		item.bindId = bindId;
		item.bindingType = bindingType;
		item.parent = menu;
		item.text = new GameObject("Text").AddComponent<TextMeshProUGUI>();
		menu.column1 = new[] { item };
		// The second column is empty, so the single item is all the menu can reach.
		menu.column2 = new UIItemKeybind[0];
		i.SetActive(true);
		return item;
	}

	[Fact]
	public void ActionsAnswerToTheirKeys() {
		// A fresh press reads as a tap. Two frames later it is only held, and releasing the key
		// clears held.
		Assert.True(TapSeen(KeyCode.V, "Attack"));
		EngineLoop.Step(2);
		Assert.False(Buttons.Tapped("Attack"));
		Assert.True(Buttons.Held("Attack"));
		Press(KeyCode.V, false);
		Assert.False(Buttons.Held("Attack"));

		Press(KeyCode.D);
		// D alone gives (1, 0). Adding W gives (1, 1), so the diagonal is not normalised.
		Assert.Equal(new Vector2(1, 0), Buttons.Axis());
		Press(KeyCode.W);
		Assert.Equal(new Vector2(1, 1), Buttons.Axis());
		Assert.True(Buttons.Held("Up"));
		// With keyboard input alone, the device style stays Unknown.
		Assert.Equal(InputDeviceStyle.Unknown, Buttons.GetDeviceType());
	}

	[Fact]
	public void PausedInputKeepsTheLastState() {
		Buttons.PauseInput(true);
		Press(KeyCode.Space);
		// While input is paused, Held stays false. After unpausing, the still-down Space shows as
		// held within two frames.
		Assert.False(Buttons.Held("Dodge"));
		Buttons.PauseInput(false);
		EngineLoop.Step(2);
		Assert.True(Buttons.Held("Dodge"));
	}

	[Fact]
	public void ARebindingIsUsedAndSurvivesARestart() {
		UIItemKeybind item = KeybindMenu("Attack", out UIMenu_KeybindSubMenu menu);
		EngineLoop.Step(2);
		// V is Attack's key before rebinding.
		Assert.Equal("V", item.text.text);

		menu.GainFocus(true);
		// Space on the focused menu starts listening. After it is released, the next key pressed,
		// H, becomes the binding and ends listening.
		Press(KeyCode.Space);
		Assert.True(Buttons.IsListeningForBind());
		Press(KeyCode.Space, false);
		Press(KeyCode.H);
		Press(KeyCode.H, false);
		Assert.False(Buttons.IsListeningForBind());
		Assert.Equal("H", item.text.text);
		Press(KeyCode.V);
		// The old key no longer drives Attack.
		Assert.False(Buttons.Held("Attack"));
		Press(KeyCode.V, false);
		Assert.True(TapSeen(KeyCode.H, "Attack"));

		// A restart: the bindings come back from the PlayerPrefs file.
		EngineLoop.Reset();
		Boot.Build();
		EngineLoop.Step(2);
		Press(KeyCode.H);
		Assert.True(Buttons.Held("Attack"));
		Assert.Equal("H", Buttons.instance.GetBindingName("Attack"));
	}

	// The action that works the menu takes a new key; the press that sets it does not click the menu again.
	[Fact]
	public void RebindingActionFromTheMenuEndsListening() {
		UIItemKeybind item = KeybindMenu("Action", out UIMenu_KeybindSubMenu menu);
		EngineLoop.Step(2);
		// Saving before the change gives a snapshot of every binding to compare against
		// afterwards.
		Buttons.instance.SaveBindings();
		string before = PlayerPrefs.GetString("Bindings");

		menu.GainFocus(true);
		// E is Action's key, and pressing it on the focused menu starts listening for a new key.
		Press(KeyCode.E);
		Assert.True(Buttons.IsListeningForBind());
		Press(KeyCode.E, false);
		Press(KeyCode.H);
		Press(KeyCode.H, false);
		EngineLoop.Step(4);
		Assert.False(Buttons.IsListeningForBind());
		Assert.Equal("H", item.text.text);
		// Focus leaves the menu before H is tried as Action.
		menu.LoseFocus(true);
		Assert.True(TapSeen(KeyCode.H, "Action"));
		Press(KeyCode.H, false);
		Press(KeyCode.E);
		Assert.False(Buttons.Held("Action"));

		Buttons.instance.SaveBindings();
		// The saved string keeps one line per action in the same order. Only the Action line
		// differs, and only by Key:E becoming Key:H.
		string[] was = before.Split('\n'), now = PlayerPrefs.GetString("Bindings").Split('\n');
		Assert.Equal(was.Length, now.Length);
		for (int i = 0; i < was.Length; i++) {
			if (was[i].StartsWith("Action=")) Assert.Equal(was[i].Replace("Key:E", "Key:H"), now[i]);
			else Assert.Equal(was[i], now[i]);
		}
	}

	[Fact]
	public void TheMouseColumnRebindsToThePressedMouseButton() {
		UIItemKeybind item = KeybindMenu("MouseSlash", out UIMenu_KeybindSubMenu menu, BindingSourceType.MouseBindingSource);
		EngineLoop.Step(2);
		// The mouse column shows LeftButton for MouseSlash. Button index 2, the middle button, is
		// pressed while listening.
		Assert.Equal("LeftButton", item.text.text);
		menu.GainFocus(true);
		Press(KeyCode.Space);
		Press(KeyCode.Space, false);
		Input.SetMouseButton(2, true);
		EngineLoop.Step(2);
		Input.SetMouseButton(2, false);
		EngineLoop.Step(2);
		Assert.False(Buttons.IsListeningForBind());
		Assert.Equal("MiddleButton", item.text.text);
		Input.SetMouseButton(2, true);
		EngineLoop.Step(2);
		Assert.True(Buttons.Held("MouseSlash"));
		Input.SetMouseButton(2, false);
		Input.SetMouseButton(0, true);
		EngineLoop.Step(2);
		// The middle button now drives MouseSlash, and the left button, index 0, no longer does.
		Assert.False(Buttons.Held("MouseSlash"));
	}

	[Fact]
	public void ButtonTokensBecomeTheDevicesIcons() {
		GameObject g = new GameObject("Hint");
		TMP_Text text = new GameObject("Text").AddComponent<TextMeshProUGUI>();
		text.transform.SetParent(g.transform);
		GameText gameText = g.AddComponent<GameText>();
		gameText.textId = "Roll BUTTON:ROLL, hit BUTTON:ATTACK";
		// After a keyboard press, Roll's token shows its key name in brackets and Attack's shows a
		// sprite.
		Press(KeyCode.Space);
		Press(KeyCode.Space, false);
		Assert.Equal("Roll ]Space[, hit <sprite=0>", text.text);

		// A press of Action1 on the active device switches the style to XboxOne, and the text is
		// rebuilt with a sprite for each token.
		InputManager.ActiveDevice.SetControl(InputControlType.Action1, 1);
		EngineLoop.Step(3);
		Assert.Equal(InputDeviceStyle.XboxOne, Buttons.GetDeviceType());
		Assert.Equal("Roll <sprite=0>, hit <sprite=2>", text.text);
	}

	[Fact]
	public void APressedSecondPadBecomesTheActiveDevice() {
		InputDevice pad = new InputDevice("Pad 2", InputDeviceClass.Controller, InputDeviceStyle.NintendoSwitch);
		InputManager.AttachDevice(pad);
		EngineLoop.Step(2);
		// Attaching the second pad is not enough. A press of Action1 on it makes it the active
		// device, holds Dodge and makes Roll map to sprite 1.
		pad.SetControl(InputControlType.Action1, 1);
		EngineLoop.Step(3);
		Assert.Same(pad, InputManager.ActiveDevice);
		Assert.True(Buttons.Held("Dodge"));
		Assert.Equal("<sprite=1>", ControllerIcons.ParseString("BUTTON:ROLL"));
	}
}
