/*
 * Drives one NPC conversation: Trigger picks the latest available speech entry, loads its lines
 * and opens the speech bubble, then FixedUpdate advances lines on a key press or timer while
 * easing camera focus in and out. After the last line, an entry with responses waits for an answer
 * through a response bubble value or Close, then ends the speech and may trigger a follow-up NPC
 * half a second later. endSpeech sets the entry's unlock key, closes the bubble, releases input
 * and resumes the cutscene.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Cinemachine;

public class NPCCharacter : ButtonTarget {
	[System.Serializable]
	public class SpeechKey {
		public string id;
		public string requiredKey;
		public string unlocks;
		public string[] responseList;
		public NPCCharacter[] nextScript;
	};
	public SpeechKey[]      speech_id;

	protected int           currentSpeechIndex;
	
	private string[]        dialogueLines;
	private int             lineIndex;
	protected NPCSpeechBubble speechBubble;
	protected bool          activeForInput;
	public Cutscene         cutscene;
	public CinemachineVirtualCamera vCam;
	public float            dofFocalLength = 75f;
	public Transform        dofFocus;
	private CameraFocusObject camFocus;
	public AnimationCurve 	camFocusCurve;
	public bool 			loop;
	public float            speechDelay;
	private float 			camFocusTween;
	private float askDelay;
	public float camFocusMoveTime = 1.5f;
	public float            autoWaitTime;
	private float 			autoTimer;
	private CutsceneAchievement achievement;
	public bool pauseInput = true;
	/// <summary>
	/// Holds true until a step without the key held, so a held key advances only one line.
	/// </summary>
	private bool 			buttonDown;
	public bool 			haltInteraction;
	public bool             mute;
	private bool            triggeredAtLeastOnce;
	private float 			triggerDelay;
	private float 			closeTimer;
	private bool 			canBeTriggered = true;
	protected bool          forceSpeechBubbleReset = true;
	public bool             canEndCutscene = true;
	public GameObject 		watcher;
	private bool 			listen;
	public UIPrompt         responsePrompt;
	private bool            didAsk;

	protected virtual void Start () 
	{
		speechBubble = GetComponentInChildren<NPCSpeechBubble>();
		camFocus = GetComponent<CameraFocusObject>();
		achievement = GetComponent<CutsceneAchievement>();
	}

	protected virtual bool isKeyDown() {
		return Buttons.HeldAnyKey();
	}
	
	protected virtual void FixedUpdate () 
	{
		if( triggerDelay > 0f ) {
			triggerDelay -= Time.fixedDeltaTime;
			if( triggerDelay <= 0f ) {
				Trigger();
			}
		}
		if (askDelay > 0f) {
			askDelay -= Time.fixedDeltaTime;
		}

		if( activeForInput ) {
			if( camFocus ) {
				// With camFocusMoveTime 1.5 the tween reaches 1 after 1.5 seconds of talking; when
				// inactive it falls back at one unit per second.
				camFocusTween += Time.deltaTime / camFocusMoveTime;
				if( camFocusTween > 1f ) {
					camFocusTween = 1f;
				}
				camFocus.strength = camFocusCurve.Evaluate( camFocusTween );
			}

			// The auto timer is set only in Trigger, so only the first advance is timed and keys
			// are ignored until then.
			if( autoTimer > 0f ) {
				if( speechBubble.FullyOpen() ) {
					autoTimer -= Time.deltaTime;
					if( autoTimer <= 0f ) {
						progressInteraction();
					}
				}
			}
			else if( isKeyDown() && !haltInteraction && speechBubble.FullyOpen() ) {
				if( !buttonDown ) {
					buttonDown = true;
					progressInteraction();
				}
			}
			else {
				buttonDown = false;
			}

			if( dialogueLines == null ) return;

			// Raised once the final line has finished and the key is released; askResponse does
			// nothing for entries without responses.
			if (!buttonDown && !listen && speechBubble.IsFinished() && lineIndex >= dialogueLines.Length - 1)
			{
				askResponse();
			}
		}
		else if( camFocus ) {
			camFocusTween -= Time.deltaTime;
			if( camFocusTween < 0f ) {
				camFocusTween = 0f;
			}
			camFocus.strength = camFocusCurve.Evaluate( camFocusTween );
		}

		listenResponse();

		if( closeTimer > 0f ) {
			closeTimer -= Time.fixedDeltaTime;
			if( closeTimer <= 0f ) {
				unfocusDof();
			}
		}
	}

	public void ClearAutoInteract() {
		autoTimer = 0f;
		progressInteraction();
	}

	public void NextLine() {
		progressInteraction();
	}

	protected virtual void progressInteraction() {
		if( speechBubble.IsFinished() )
		{
			if( dialogueLines != null ) {
				lineIndex++;
				if( lineIndex < dialogueLines.Length - 1 ) {
					speechBubble.ShowText( dialogueLines[lineIndex] );
					if( !mute ) SoundEngine.Event( "DialogueAdvance", this.gameObject );
				}
				else if( lineIndex == dialogueLines.Length - 1 ) {
					if( !mute ) SoundEngine.Event( "DialogueAdvance", this.gameObject );
					speechBubble.ShowText( dialogueLines[lineIndex] );
				}
				else {
					endSpeech();
				}
			}
			else {
				endSpeech();
			}
		}
		else {
			speechBubble.SkipTextAhead();
		}
	}

	public bool IsFinished() {
		if( dialogueLines == null ) return true;
		return lineIndex > dialogueLines.Length - 1;
	}

	public void SetCanTrigger( bool canTrigger ) {
		canBeTriggered = canTrigger;
	}
	
	public override void Trigger() {
		// The first trigger only arms triggerDelay and focuses the camera; clearing speechDelay
		// lets the delayed call from FixedUpdate run the speech, and later triggers start at once.
		if( speechDelay > 0f ) {
			triggerDelay = speechDelay;
			speechDelay = 0f;
			focusCamera();
			return;
		}
		Debug.Log("SPEECH TRIGGER: " + canBeTriggered );
		if( !canBeTriggered ) return;
		didAsk = false;
		askDelay = 0.5f;

		triggeredAtLeastOnce = true;
		if( achievement != null ) {
			achievement.Unlock();
		}

		if( !mute ) SoundEngine.Event("DialogueAppear", this.gameObject);
		focusCamera();
		base.Trigger();
		Debug.Log("Start NPC Character interaction");
		activeForInput = true;
		// Treated as already pressed so the key that started the speech does not immediately
		// advance it.
		buttonDown = true;

		// GetCurrentTextId also sets currentSpeechIndex, which endSpeech and the response handling
		// rely on.
		dialogueLines = DialogueManager.GetLines( GetCurrentTextId() );
		lineIndex = 0;

		if( dialogueLines != null && dialogueLines.Length > 0 ) {
			speechBubble.Open( forceSpeechBubbleReset );
			speechBubble.ShowText( dialogueLines[ lineIndex ] );
		}
		else {
			Debug.Log( "DIALOGUE MISSING: " + GetCurrentTextId() );
		}

		if( pauseInput ) {
			PlayerGlobal.instance.PauseInput_Talk();
		}

		if( watcher ) {
			watcher.SendMessage( "SpeechStarted" );
		}

		autoTimer = autoWaitTime;
	}

	public void DelayedTrigger( float t ) {
		triggerDelay = t;
	}

	protected void focusCamera() {
		if( vCam ) {
			vCam.Priority = 100;
		}
		focusDof();
	}

	protected void focusDof() {
		if( dofFocus && PostprocessingControl.instance ) {
			closeTimer = 0f;
			PostprocessingControl.instance.SetFocusPoint( dofFocus, 1f );
			PostprocessingControl.instance.SetFocalLength( dofFocalLength );
		}
	}

	protected virtual void unfocusCamera() {
		if( vCam ) {
			vCam.Priority = 0;
		}
	}

	protected void unfocusDof() {
		// Clears the focus only if this NPC still owns it, so another speaker's focus is left
		// alone.
		if( dofFocus && vCam && PostprocessingControl.instance && PostprocessingControl.instance.GetDofFocus() == dofFocus ) {
			PostprocessingControl.instance.SetFocusPoint( null, 1f );
		}
	}

	protected virtual void endSpeech() {
		// An entry with responses stays open until the player has answered; the answer handlers
		// call back in with didAsk set.
		if (speech_id[currentSpeechIndex].responseList.Length != 0 && !didAsk)
		{
			return;
		}
		if (currentSpeechIndex <= speech_id.Length && speech_id[currentSpeechIndex].unlocks != null && speech_id[currentSpeechIndex].unlocks != "")
        {
            GameSave.GetSaveData().SetKeyState(speech_id[currentSpeechIndex].unlocks, true, false);
        }

		// When looping, finishing the last entry clears every entry's unlock key so the
		// conversation starts over.
		if( loop && currentSpeechIndex == speech_id.Length - 1 && currentSpeechIndex > 0 ) {
			for( int i = 0; i < speech_id.Length; ++i ) {
				GameSave.GetSaveData().SetKeyState(speech_id[i].unlocks, false, false );
			}
		}

		if (speech_id[currentSpeechIndex].responseList.Length != 0)
		{
			speechBubble.ForceClose();
		}
		else
		{
			speechBubble.Close();
		}
		if( !mute ) SoundEngine.Event( "DialogueClose", this.gameObject );
		unfocusCamera();
		
		activeForInput = false;
		Reset();
		closeTimer = 0.5f;

		if( canEndCutscene ) {
			PlayerGlobal.instance.UnPauseInput_Talk();
		}

		if( pauseInput ) {
			PlayerGlobal.instance.UnPauseInput_Talk();
		}
		resumeCutscene();

		if( watcher != null ) {
			watcher.SendMessage( "SpeechComplete" );
		}
	}

	protected virtual void resumeCutscene() {
		if( cutscene && speech_id[currentSpeechIndex].responseList.Length == 0 ) {
			cutscene.ResumeTimeline();
		}
	}

	/// <summary>
	/// Searches from the last entry down, so the highest entry whose requiredKey is empty or
	/// unlocked wins; with none, index 0 and an empty id are used. Example: entries A with no key
	/// and B requiring k give B once k is unlocked, otherwise A.
	/// </summary>
	public virtual string GetCurrentTextId() {
		currentSpeechIndex = 0;

		for( int i = speech_id.Length - 1; i >= 0; --i ) {
			if( speech_id[i].requiredKey == "" || GameSave.GetSaveData().IsKeyUnlocked( speech_id[i].requiredKey ) ) {
				currentSpeechIndex = i;
				return speech_id[i].id;
			}
		}

		return "";
	}

	private void askResponse()
	{
		if (askDelay <= 0f && speech_id[currentSpeechIndex].responseList.Length != 0)
		{
			listen = true;
			if (responsePrompt)
			{
				responsePrompt.GainFocus(true);
			}
		}
	}

	private void listenResponse()
	{
		// A response value of zero or more means the player answered; it selects the follow-up
		// speaker in nextScript, and values past the array pick none.
		if (listen && PlayerResponseBubble.responseValue >= 0)
		{
			listen = false;
			didAsk = true;
			endSpeech();
			// Cleared so the closing delay does not release depth-of-field focus.
			closeTimer = 0f;
			if( PlayerResponseBubble.responseValue < speech_id[ currentSpeechIndex ].nextScript.Length ) {
                if( speech_id[ currentSpeechIndex ].nextScript[ PlayerResponseBubble.responseValue ] != null ) {
					speech_id[ currentSpeechIndex ].nextScript[ PlayerResponseBubble.responseValue ].DelayedTrigger( 0.5f );
				}
			}
		}
	}

	/// <summary>
	/// Prompt callback for yes or no questions: yes follows nextScript[0] and no nextScript[1]. It
	/// ends the speech only while a question is pending, but always drops the prompt's focus.
	/// </summary>
	public void Close( UIPrompt prompt, bool yes ) {
		if (listen)
		{
			listen = false;
			didAsk = true;
			endSpeech();
			closeTimer = 0f;
			if( yes ) {
				if( speech_id[ currentSpeechIndex ].nextScript[0] != null ) {
					speech_id[ currentSpeechIndex ].nextScript[0].DelayedTrigger( 0.5f );
				}
			}
			else {
				if( speech_id[ currentSpeechIndex ].nextScript[1] != null ) {
					speech_id[ currentSpeechIndex ].nextScript[1].DelayedTrigger( 0.5f );
				}
			}
		}
		prompt.LoseFocus(true);
	}

	public override bool IsCompleted() {
		return triggeredAtLeastOnce && IsFinished();
	}

	public bool IsCurrentSpeechBubbleFinished() {
		return speechBubble.IsFinished();
	}
}
