/*
 * Fills the attached text with the localised lines for locId, swapping in the language's font and
 * optionally adjusting scale for non-Latin scripts. check joins the lines, optionally removes line
 * breaks, then passes the result through ControllerIcons. It reruns when the language changes,
 * checked each frame, and when the input device style changes, checked each physics step through
 * the done flag. Until a DialogueManager exists, check returns before setting done, so FixedUpdate
 * keeps retrying.
 */
using UnityEngine;
using TMPro;

public class LocTextTMP : MonoBehaviour {
	public string locId;
	public bool forceOneLine;
	public bool forceCaps;
	public bool addInLineEnds;
	public bool isBossFont;
	public bool shouldForceNonLatinScale;
	public float nonLatinScale = 1f;
	public float latinScale = 1f;
	public float nonLatinXScaler;
	public bool doNotReplaceFont;
	
	private TMP_Text text;
	private string[] dialogueLines;
	
	private InControl.InputDeviceStyle deviceType;
	private DialogueManager.Language currentLanguage;
	private Vector3 startScale;
	
	private bool done;
	
	void Start () 
	{
		text = GetComponent<TMP_Text>();

		text.isRightToLeftText = false;
		startScale = transform.localScale;

		check();
	}

	void checkLanguageChanged() {
		if( DialogueManager.instance != null && currentLanguage != DialogueManager.GetCurrentLanguage() ) {
			check();
		}
	}

	void Update() {
		checkLanguageChanged();
	}

	void FixedUpdate () 
	{
		if( !done ) {
			check();
		}
		else {
			waitForChange();
		}
	}

	void check() {
		// With no text component or an empty id the component disables itself and stops all
		// further updates.
		if( text == null || locId == "" ) {
			this.enabled = false;
			return;
		}
		if( DialogueManager.instance == null ) return;

		currentLanguage = DialogueManager.GetCurrentLanguage();

		if( shouldForceNonLatinScale ) {
			Vector3 localScale = transform.localScale;

			if( !DialogueManager.IsLatin() ) {
				Debug.Log( "NOT LATIN" );
				localScale.y = nonLatinScale;
				// The X override only applies when nonLatinXScaler is positive; switching back to
				// Latin then restores the X scale recorded at Start.
				if( nonLatinXScaler > 0f ) {
					localScale.x = nonLatinXScaler;
				}
			} else {
				Debug.Log( "IS LATIN" );
				localScale.y = latinScale;
				if( nonLatinXScaler > 0f ) {
					localScale.x = startScale.x;
				}
			}
			transform.localScale = localScale;
		}

		if( !doNotReplaceFont ) 
		{
			if (isBossFont) {
				text.font = DialogueManager.GetCurrentBossFont();
			} else {
				text.font = DialogueManager.GetCurrentFont();
			}
		}

		deviceType = Buttons.GetDeviceType();
		text.isRightToLeftText = false;

		text.text = "";
		dialogueLines = DialogueManager.GetLines( locId );
		if( dialogueLines != null ) 
		{
			for( int i = 0; i < dialogueLines.Length; ++i ) {
			
				text.text += dialogueLines[i];
                // Lines are separated by newlines only when addInLineEnds is set; otherwise they
                // run together.
                if (addInLineEnds && i < dialogueLines.Length - 1)
                    text.text += "\n";
			}
			
			if( forceOneLine ) {
				// Walking backwards keeps the unvisited indices valid while characters are
				// removed.
				for(int i = text.text.Length - 1; i >= 0; --i) {
					if(text.text[i].Equals('\n')) {
						text.text = text.text.Remove(i, 1);
					}
				}
			}

			UpdateText( text.text );
		}
		else {
			Debug.LogError( "Text missing: " + locId );
		}

		done = true;
	}
	
	public void UpdateText ( string str ) 
	{
		if( text ) {
			text.spriteAsset = ControllerIcons.GetSpriteAsset();

			if( forceCaps ) {
				text.text = ControllerIcons.ParseString( str ).ToUpper();
			}
			else {
				text.text = ControllerIcons.ParseString( str );
			}
		}
	}

	void waitForChange() {
		if( deviceType != Buttons.GetDeviceType() ) {
			done = false;
		}
	}
}
