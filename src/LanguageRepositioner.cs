/*
 * Shifts a UI element's anchored position by a per-language offset added to the position captured
 * at start, reapplying when the language changes. Offsets no longer than 0.01 count as unset and
 * restore the start position; languages past the end of the array leave the position unchanged.
 */
using UnityEngine;
using TMPro;

public class LanguageRepositioner : MonoBehaviour {
	public Vector3[] newLocalPos;
	private bool[] use;
	private Vector3 startLocalPos;
	private RectTransform rTrans;

	private DialogueManager.Language currentLanguage;
	private bool didInit;

	void Awake() {
		init();
	}

	void init() {
		if( !didInit ) {
			rTrans = GetComponent<RectTransform>();
			
			use = new bool[ newLocalPos.Length ];
			for( int i = 0; i < newLocalPos.Length; ++i ) {
				use[i] = newLocalPos[i].magnitude > 0.01f;
			}
			startLocalPos = rTrans.anchoredPosition;
			updateLanguage();
			didInit = true;
		}
	}

	void updateLanguage() {
		currentLanguage = DialogueManager.GetCurrentLanguage();
		if( (int)currentLanguage < newLocalPos.Length ) {
			if( use[(int)currentLanguage] ) {
				// anchoredPosition is two-dimensional, so the z of each offset has no effect.
				rTrans.anchoredPosition = startLocalPos + newLocalPos[(int)currentLanguage];	
			}
			else {
				rTrans.anchoredPosition = startLocalPos;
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
