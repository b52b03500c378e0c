/*
 * Shows one of several alternative objects depending on the selected language and reevaluates
 * whenever the language changes. A non-null entry in the specific array at the current language's
 * index wins: every alternative is hidden and that one alone is shown. Otherwise the English
 * object is shown only for English and the generic non-English object for every other language,
 * with all specific ones hidden.
 */
using UnityEngine;
using TMPro;

public class LanguageObjectSwitch : MonoBehaviour {
	public GameObject   objEnglish;
	public GameObject   objNonEnglish;
	public GameObject[] objNonEnglishSpecific;

	private DialogueManager.Language currentLanguage;
	private bool didInit;

	void Awake() {
		init();
	}

	void init() {
		if( !didInit ) {
			updateLanguage();
			didInit = true;
		}
	}

	void updateLanguage() {
		currentLanguage = DialogueManager.GetCurrentLanguage();

		if( (int)currentLanguage < objNonEnglishSpecific.Length && objNonEnglishSpecific[(int)currentLanguage] != null ) {

			if( objEnglish != null ) {
				objEnglish.SetActive(false);
			}
			if( objNonEnglish != null ) {
				objNonEnglish.SetActive(false);
			}
			for( int i = 0; i < objNonEnglishSpecific.Length; ++i ) {
				if( objNonEnglishSpecific[i] != null ) {
					objNonEnglishSpecific[i].SetActive(false);
				}
			}

			objNonEnglishSpecific[(int)currentLanguage].SetActive(true);
		} else {
			// EnglishAsia counts as non-English here.
			setEnglish( currentLanguage == DialogueManager.Language.English );
		}
	}

	void setEnglish( bool value ) {
		if( objEnglish != null ) {
			objEnglish.SetActive( value );
		}
		if( objNonEnglish != null ) {
			objNonEnglish.SetActive( !value );
		}

		for( int i = 0; i < objNonEnglishSpecific.Length; ++i ) {
			if( objNonEnglishSpecific[i] != null ) {
				objNonEnglishSpecific[i].SetActive(false);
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
