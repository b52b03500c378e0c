// Dialogue and languages, through the table file that the boot scene's DialogueManager loads.
using System.IO;
using TMPro;
using UnityEngine;
using Xunit;

public class DialogueTests : GameTest {
	// An NPC with one speech entry and its bubble, as the NPC prefab holds them.
	NPCCharacter npc(string id, out NPCSpeechBubble bubble) {
		GameObject g = new GameObject("NPC");
		GameObject canvas = new GameObject("Canvas");
		canvas.AddComponent<Canvas>();
		canvas.transform.SetParent(g.transform);
		GameObject b = new GameObject("Bubble");
		b.transform.SetParent(canvas.transform);
		new GameObject("Box").transform.SetParent(b.transform);
		bubble = b.AddComponent<NPCSpeechBubble>();
		bubble.openCurve = AnimationCurve.Linear(0, 0, 1, 1);
		bubble.text = new GameObject("Text").AddComponent<TextMeshProUGUI>();
		bubble.text.transform.SetParent(b.transform.GetChild(0));
		NPCCharacter n = g.AddComponent<NPCCharacter>();
		n.speech_id = new[] { new NPCCharacter.SpeechKey { id = id, requiredKey = "", unlocks = "talked", responseList = new string[0] } };
		return n;
	}

	UILanguageSelect languageOption() {
		GameObject g = new GameObject("Language");
		g.SetActive(false);
		UILanguageSelect option = g.AddComponent<UILanguageSelect>();
		option.highlighter = new GameObject("Highlight");
		option.languages = new[] { DialogueManager.Language.English, DialogueManager.Language.French, DialogueManager.Language.German };
		g.SetActive(true);
		return option;
	}

	[Fact]
	public void NpcSpeaksItsLineAndLanguageSwitchIsKept() {
		NPCCharacter n = npc("truth_shard_pickup1", out NPCSpeechBubble bubble);
		EngineLoop.Step(2);
		n.Trigger();
		EngineLoop.RunFor(1f);
		Assert.Equal("truth_shard_pickup1 English", bubble.text.text);
		Assert.False(bubble.text.isRightToLeftText);
		Assert.Same(DialogueManager.instance.fonts[0], bubble.text.font);
		Assert.True(PlayerGlobal.instance.InputPaused());
		Input.SetKey(KeyCode.E, true);
		EngineLoop.Step(3);
		Input.SetKey(KeyCode.E, false);
		EngineLoop.RunFor(0.5f);
		Assert.True(n.IsCompleted());
		Assert.True(GameSave.GetSaveData().IsKeyUnlocked("talked"));
		Assert.False(PlayerGlobal.instance.InputPaused());

		// A focused language option steps to the next language on Right and saves the config.
		TextMeshProUGUI label = new GameObject("Label").AddComponent<TextMeshProUGUI>();
		label.gameObject.AddComponent<LocTextTMP>().locId = "ctxt_inventory";
		UILanguageSelect option = languageOption();
		EngineLoop.Step(2);
		Assert.Equal("ctxt_inventory English", label.text);
		Assert.False(label.isRightToLeftText);
		option.GainFocus(false);
		Input.SetKey(KeyCode.RightArrow, true);
		EngineLoop.Step(2);
		Input.SetKey(KeyCode.RightArrow, false);
		EngineLoop.Step(2);
		Assert.Equal(DialogueManager.Language.French, DialogueManager.GetCurrentLanguage());
		Assert.Equal("ctxt_inventory French", label.text);
		Assert.Same(DialogueManager.instance.fonts[(int)DialogueManager.Language.French], label.font);
		n.Trigger();
		EngineLoop.RunFor(1f);
		Assert.Equal("truth_shard_pickup1 French", bubble.text.text);
		Assert.Contains("<language>French</language>", File.ReadAllText(Path.Combine(dataPath, "config.xml")));

		// A restart applies the saved language.
		EngineLoop.Reset();
		Boot.Build();
		EngineLoop.Step(2);
		Assert.Equal(DialogueManager.Language.French, DialogueManager.GetCurrentLanguage());
	}

	[Fact]
	public void MissingLinesAndUnknownLanguagesFallBack() {
		// An unknown id has no lines: the NPC logs it, keeps its bubble closed and is done at once.
		Assert.Null(DialogueManager.GetLines("no_such_id"));
		NPCCharacter n = npc("no_such_id", out NPCSpeechBubble bubble);
		EngineLoop.Step(2);
		n.Trigger();
		EngineLoop.Step(20);
		Assert.False(bubble.FullyOpen());
		Assert.True(n.IsFinished());

		// Stored names that are not languages load as English, and boss fonts fall back to the plain font.
		DialogueManager.SetLanguage("Klingon");
		Assert.Equal(DialogueManager.Language.English, DialogueManager.GetCurrentLanguage());
		DialogueManager.instance.bossFonts[0] = null;
		Assert.Same(DialogueManager.instance.fonts[0], DialogueManager.GetCurrentBossFont());
		DialogueManager.SetLanguage(DialogueManager.Language.Russian, false);
		Assert.False(DialogueManager.IsLatin());

		// The parser: quoted fields keep commas and split into lines; a duplicate id keeps the first record.
		DialogueManager.instance.SplitCSV("@q,\"Hi, you\nThere\",x,\n@q,other,y,\n");
		DialogueManager.SetLanguage(DialogueManager.Language.English, false);
		Assert.Equal(new[] { "Hi, you", "There" }, DialogueManager.GetLines("q"));
	}
}
