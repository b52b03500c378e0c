/*
 * Sets the transform to a uniform per-language scale, restoring the scale captured at start for
 * zero or negative entries and leaving it untouched for languages past the array, and reapplies
 * when the language changes. Example: an entry of 1.2 gives a local scale of (1.2, 1.2, 1.2).
 */
using UnityEngine;
using TMPro;

public class LanguageScaler : MonoBehaviour {
	public float[] scale;
	
	private Vector3 baseScale;
	private DialogueManager.Language currentLanguage;
	private bool didInit;

	void Awake() {
		init();
	}

	void init() {
		if( !didInit ) {
			baseScale = transform.localScale;
			updateLanguage();
			didInit = true;
		}
	}

	void updateLanguage() {
		currentLanguage = DialogueManager.GetCurrentLanguage();
		if( (int)currentLanguage < scale.Length ) {
			if( scale[(int)currentLanguage] <= 0f ) {
				transform.localScale = baseScale;
			} else {
				transform.localScale = Vector3.one * scale[(int)currentLanguage];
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
