/*
 * Sets the attached text's font size from a per-language table, using the size found at start for
 * zero or negative entries and leaving the size alone for languages past the end of the table;
 * Update reapplies it whenever the selected language changes.
 */
using UnityEngine;
using TMPro;

public class LanguageFontSize : MonoBehaviour {
	public float[] fontSize;
	private float baseSize;
	private TMP_Text text;
	private DialogueManager.Language currentLanguage;
	private bool didInit;

	void Awake() {
		init();
	}

	void init() {
		if( !didInit ) {
			text = GetComponent<TMP_Text>();
			if( text ) {
				baseSize = text.fontSize;
			}
			currentLanguage = DialogueManager.GetCurrentLanguage();
			didInit = true;
			updateLanguage();
		}
	}

	void updateLanguage() {
		if( text != null ) {
			currentLanguage = DialogueManager.GetCurrentLanguage();
			if ((int)currentLanguage < fontSize.Length) {
				if (fontSize[(int)currentLanguage] <= 0f) {
					text.fontSize = baseSize;
				} else {
					text.fontSize = fontSize[(int)currentLanguage];
				}
			}
		}
	}

	void Update() {
		init();
		if( DialogueManager.GetCurrentLanguage() != currentLanguage ) 
		{
			updateLanguage();
		}
	}
}
