/*
 * A lock that spends one key of its KeyType to free its child BaseKey; without a key, it shows
 * locked dialogue instead. Trigger chooses the path, and FixedUpdate turns held input into single
 * presses. progressInteraction steps through the lines until endSpeech closes the bubble and gives
 * input back to the player. A lock whose BaseKey was already unlocked removes itself at Start.
 */
using UnityEngine;


public class Lock_Collectable : ButtonTarget {
    public CollectableKey.KeyType type;

    bool canBeTriggered = true;

    BaseKey actualKey;

    string[] dialogueLines;
    int lineIndex;
    protected bool forceSpeechBubbleReset = true;

    protected NPCSpeechBubble speechBubble;
    protected bool activeForInput = false;

    IronLock visualLock;

    bool buttonDown;

    float closeTimer;

    protected virtual void Start() {
        actualKey = GetComponentInChildren<BaseKey>();
        speechBubble = GetComponentInChildren<NPCSpeechBubble>();


        if (actualKey.IsUnlocked()) {
            // The key is detached, keeping its world position, so destroying the lock leaves it in
            // the scene.
            actualKey.transform.SetParent(null, true);
            Destroy(gameObject);
        }

        visualLock = GetComponentInChildren<IronLock>();
    }

    /// <summary>
    /// Virtual so subclasses can change which input advances the dialogue.
    /// </summary>
    protected virtual bool isKeyDown() {
        return Buttons.HeldAnyKey();
    }

    protected virtual void FixedUpdate() {
        if (activeForInput) {
            if (isKeyDown()) {
                // Only the change from released to held counts, so holding a button advances just
                // one step.
                if (buttonDown == false) {
                    buttonDown = true;
                    progressInteraction();
                }
            }
            else {
                buttonDown = false;
            }
        }
    }

    protected virtual void progressInteraction() {
        Debug.Log("progressInteraction()");

        if (speechBubble.IsFinished()) {
            if (dialogueLines != null) {
                lineIndex++;

                if (lineIndex < dialogueLines.Length - 1) {
                    speechBubble.ShowText(dialogueLines[lineIndex]);
                }
                else if (lineIndex == dialogueLines.Length - 1) {
                    speechBubble.ShowText(dialogueLines[lineIndex]);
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
        return lineIndex > dialogueLines.Length - 1;
    }

    public void SetCanTrigger(bool canTrigger) {
        canBeTriggered = canTrigger;
    }

    public override void Trigger() {
        if (!canBeTriggered)
            return;

        if (CollectableKey.UseKey(type)) {
            // if we have the correct key, unlock it and pop the lock off

            actualKey.Unlock();
            actualKey.transform.SetParent(null);
            // The visual lock is moved into the current room's contents first, so it can play its
            // pop after this object is destroyed.
            visualLock.transform.SetParent(GameRoom.GetCurrentContents());
            visualLock.PopLock();
            Destroy(gameObject);
        }
        else {
            base.Trigger();

            activeForInput = true;

            // The press that triggered the lock is not read as a new press by FixedUpdate.
            buttonDown = true; // ignore the input that triggered it
            dialogueLines = DialogueManager.GetLines(GetCurrentTextId());
            lineIndex = 0;

            if (dialogueLines != null && dialogueLines.Length > 0) {
                speechBubble.Open(forceSpeechBubbleReset);
                speechBubble.ShowText(dialogueLines[lineIndex]);
                SoundEngine.Event("DialogueAppear", gameObject);
            }
            else {
                Debug.Log("DIALOGUE MISSING: ");
            }

            // Input stays paused until endSpeech runs.
            PlayerGlobal.instance.PauseInput();
        }
    }

    protected virtual void endSpeech() {
        speechBubble.Close();
        activeForInput = false;

        Reset();
        SoundEngine.Event("DialogueClose", gameObject);

        closeTimer = 1.5f;

        PlayerGlobal.instance.UnPauseInput();
    }

    string GetCurrentTextId() {
        return "key_door_locked";
    }

    public bool CanUnlock() {
        return CollectableKey.CanUnlock(type);
    }
}
