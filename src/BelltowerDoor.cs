/*
 * Opens a pair of doors once the save holds a specific key flag. Trigger either starts the opening
 * and unlocks this object's BaseKey, or plays the locked text. Update waits preOpenWaitTime, then
 * swings both doors over maxOpeningTime seconds, shaking the screen and hiding the prompt at the
 * end. Start snaps the doors open straight away if the BaseKey was already unlocked in the save.
 */
using UnityEngine;


public class BelltowerDoor : ButtonTarget {
    public float openAngle;

    public Transform leftDoor;
    public Transform rightDoor;

    public float preOpenWaitTime = 0f;

    public AnimationCurve openCurve;

    public NPCCharacter lockedText;

    public ButtonPromptArea prompt;

    float openTween = 0f;

    bool open;

    BaseKey key;

    bool reading;

    void Start() {
        key = GetComponent<BaseKey>();
        if (GameSave.GetSaveData().IsKeyUnlocked(key.uniqueId)) {
            forceOpen();
        }
    }

    public float maxOpeningTime = 1f;

    // Update is called once per frame
    void Update() {
        if (open) {
            if (preOpenWaitTime > 0) {
                preOpenWaitTime -= Time.deltaTime;
            }
            else if (openTween < 1f) {
                // openTween rises from 0 to 1 over maxOpeningTime seconds, and the two doors turn
                // by the same curve value in opposite directions.
                openTween += Time.deltaTime / maxOpeningTime;
                if (openTween >= 1f) {
                    ScreenShake.Shake(4, 8);
                    prompt.gameObject.SetActive(false);
                }

                leftDoor.transform.localRotation = Quaternion.Euler(0, -openCurve.Evaluate(openTween) * openAngle, 0);
                rightDoor.transform.localRotation = Quaternion.Euler(0, 0 + openCurve.Evaluate(openTween) * openAngle, 0);
            }
        }

        // Once the locked text has finished, Reset runs once and reading is cleared so it does not
        // run again.
        if(reading && lockedText.IsFinished()) {
            Reset();
            reading = false;
        } 
    }

    void forceOpen() {
        preOpenWaitTime = 0f;
        openTween = 1f;
        open = true;

        prompt.gameObject.SetActive(false);

        leftDoor.transform.localRotation = Quaternion.Euler(0, -openCurve.Evaluate(openTween) * openAngle, 0);
        rightDoor.transform.localRotation = Quaternion.Euler(0, 0 + openCurve.Evaluate(openTween) * openAngle, 0);
    }


    public override void Trigger() {
        base.Trigger();

        if (GameSave.GetSaveData().IsKeyUnlocked("drop_trinket_rusty_key")) {
            SoundEngine.Event("BelltowerGateOpen", gameObject);
            open = true;
            key.Unlock();
        }
        else {
            reading = true;
            lockedText.Trigger();
        }
    }
}
