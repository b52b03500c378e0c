/*
 * Shows a world-anchored button prompt while the player stands in this trigger volume. When Action
 * is tapped, it spends any seed or soul cost, plays a shrink tween on the prompt, then fires the
 * linked ButtonTarget and sets the unlock key in the save. Start builds the prompt from the prefab
 * under the game UI root. The trigger callbacks set inRange, FixedUpdate reads input and calls
 * setTriggered, and Update runs the tween and the later re-arm. Those steps share triggered, timer
 * (tween progress from 0 to 1) and resetTimer (the delay before re-arming), and an optional child
 * label fades with inRange.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;


public class ButtonPromptArea : MonoBehaviour
{
    /// <summary>
    /// Tween length in seconds; Update divides deltaTime by it, so the shrink always takes animTime
    /// regardless of frame rate.
    /// </summary>
    float animTime = 0.3f;
    private DialogueManager.Language currentLanguage;
    public GameObject buttonPromptPrefab;
    public Transform buttonPos;
    public string prompt;
    public ButtonTarget target;
    public AnimationCurve outTween;
    public int seedRequirement;
    public int soulRequirement;
    ButtonPrompt button;
    public string requiredKey;
    public string unlocksKey;


    /// <summary>
    /// When true, init marks this area as already triggered if the target is already triggered,
    /// with timer at 1, so no tween plays and the target is not fired again.
    /// </summary>
    public bool canBeTriggeredInInit = true;
    
    private bool triggered;
    /// <summary>
    /// Tween progress: 0 when armed and rising to 1 while the shrink plays; 1 or more means the
    /// completion step has run.
    /// </summary>
    float timer;
    bool inRange, keyUnlocked, hidden;

    /// <summary>
    /// Seconds after a confirm before the prompt can show again or the area can re-arm. It only
    /// counts down in Update's post-completion branch.
    /// </summary>
    public float maxResetTime = 0.5f;
    public bool lockInput;


    public string requiredKeyToShowPlaceName;
    private TMP_Text placeNameText;
    private Color placeNameTextColor;

    private bool promptDone;
    private bool initialised;
    public bool onlyOnce;

    private float resetTimer;


    /// <summary>
    /// The prompt is parented under the UI root, not under this object, so it is hidden explicitly
    /// here.
    /// </summary>
    void OnDestroy()
    {
        if (button != null)
        {
            button.SetVisible(false);
        }
    }

    /// <summary>
    /// Clearing inRange means a re-enabled area needs a fresh player contact before Action works
    /// again.
    /// </summary>
    void OnDisable()
    {
        if (button)
        {
            inRange = false;
            button.gameObject.SetActive(false);
            button.SetVisible(false);
        }
    }

    // Use this for initialization
    void Start ()
    {
        // With no prefab, button stays null; the trigger callbacks then never set inRange, so
        // Action can never activate the area.
        if(buttonPromptPrefab == null)
        {
            return;
        }
        currentLanguage = DialogueManager.GetCurrentLanguage();
        GameObject obj = Instantiate(buttonPromptPrefab, transform.position, Quaternion.identity);
        obj.transform.SetParent(UI_Canvas.instance.gameUiRoot);

        button = obj.GetComponent<ButtonPrompt>();
        // X and Y scale start at zero, so the prompt occupies no space until it is shown.
        button.transform.localScale = new Vector3(0, 0, 1);
        button.worldAnchor = buttonPos;
        button.prompt = prompt;
        populatePrompt();
        button.Init();
        // Optional place-name label among the children; if requiredKeyToShowPlaceName is set but
        // not unlocked in the save, the label object is switched off.
        placeNameText = GetComponentInChildren<TMP_Text>();

        if (placeNameText && requiredKeyToShowPlaceName != "")
        {
            if (!GameSave.GetSaveData().IsKeyUnlocked(requiredKeyToShowPlaceName))
            {
                placeNameText.gameObject.SetActive(false);
            }
        }

        // Alpha starts at 0, and Update raises it while the player is in range.
        placeNameTextColor = new Color(1, 1, 1);
        placeNameTextColor.a = 0;
        if (placeNameText)
        {
            placeNameText.color = placeNameTextColor;
        }
    }

    /// <summary>
    /// Pushes the prompt text into the button once. promptDone stays false while button is null, so
    /// the calls from init and every Update keep retrying until the button exists.
    /// </summary>
    void populatePrompt()
    {
        if (promptDone)
        {
            return;
        } else if (button)
        {
            button.SetPrompt(prompt);
        } else
        {
            return;
        }


        promptDone = true;
    }

    public void HideTrigger()
    {
        if (button)
        {
            button.SetVisible(false);
        }
        hidden = true;
    }

    private void OnEnable()
    {
        if (button)
        {
            button.gameObject.SetActive(true);
            button.SetVisible(false);
        }
    }

    /// <summary>
    /// Runs once, on the first FixedUpdate, and caches whether requiredKey is unlocked; an empty
    /// key counts as unlocked.
    /// </summary>
    void init()
    {
        if (!initialised)
        {
            initialised = true;
            if (target && target.IsTriggered() && canBeTriggeredInInit)
            {
                triggered = true;
                timer = 1;
            }

            keyUnlocked = requiredKey == "" || GameSave.currentSave.IsKeyUnlocked(requiredKey);

            populatePrompt();
        }
        
    }

    private void OnTriggerEnter(Collider col)
    {

        // The key is rechecked on every entry until it is found unlocked, so a key unlocked later
        // takes effect on the next entry; OnTriggerStay uses only the cached value.
        if (!keyUnlocked)
        {
            keyUnlocked = (requiredKey == "" || GameSave.currentSave.IsKeyUnlocked(requiredKey));
        }

        if (keyUnlocked)
        {
            // The prompt stays hidden while resetTimer is running, for non-player colliders, or
            // while input is paused. inRange is set even when the prompt is hidden or resizing.
            if (resetTimer <= 0 && col.CompareTag("Player") && button && !PlayerGlobal.instance.InputPaused())
            {
                if (!hidden && !button.IsResizing())
                {
                    button.SetVisible(true);
                }
                inRange = true;
            }
        }
    }


    /// <summary>
    /// Re-checks every physics step while the player stays inside, so the prompt reappears after a
    /// pause ends or resetTimer runs out without the player leaving. It also shows the seed or soul
    /// counter whenever a cost is set.
    /// </summary>
    void OnTriggerStay(Collider col)
    {
        if (keyUnlocked)
        {
            if (col.CompareTag("Player") && button && !PlayerGlobal.instance.InputPaused())
            {

                if (seedRequirement > 0)
                {
                    UICount.Show("SEEDS");
                }

                if (soulRequirement > 0)
                {
                    UICount.Show("SOULS");
                }

                if (resetTimer <= 0 && col.CompareTag("Player") && button && !PlayerGlobal.instance.InputPaused())
                {
                    if (!hidden && !button.IsResizing())
                    {
                        button.SetVisible(true);
                    }
                    inRange = true;
                }
            }
            
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (col.CompareTag("Player") && button)
        {
            // Clearing inRange also starts the place-name fade-out in Update.
            button.SetVisible(false);
            inRange = false;
        }
    }

    
    void Update ()
    {
        if (!PlayerGlobal.instance)
        {
            return;
        }
        populatePrompt();
        // Hidden while input is paused; OnTriggerStay shows it again once input resumes.
        if (PlayerGlobal.instance.InputPaused() && button != null && button.isActiveAndEnabled)
        {
            button.SetVisible(false);
        }

        if (triggered)
        {
            if (timer < 1)
            {
                // Example: with animTime 0.3 at 60 fps, each frame adds about 0.056, so timer
                // passes 1 on the 18th frame and the completion step runs on that frame.
                timer += Time.deltaTime / animTime;
                float tweenVal = outTween.Evaluate(timer);
                button.transform.localScale = new Vector3(tweenVal, tweenVal, tweenVal);
                // Runs once per activation, on the frame timer first reaches 1.
                if (timer >= 1)
                {
                    if (target)
                    {
                        target.Trigger();
                    }

                    if (unlocksKey != "")
                    {
                        GameSave.currentSave.SetKeyState(unlocksKey, true, false);
                    }

                    if (onlyOnce)
                    {
                        HideTrigger();
                    }
                    button.ForceHide();
                }
            }
            else
            {
                // After completion, the area re-arms only when the target reports it is no longer
                // triggered, input is unpaused, and resetTimer has counted down here.
                if ((!target || !target.IsTriggered()) && !PlayerGlobal.instance.InputPaused())
                {
                    if (resetTimer <= 0)
                    {
                        // Reset does nothing for onlyOnce areas, so they stay triggered for good.
                        Reset();
                    } else
                    {
                        resetTimer -= Time.deltaTime;
                    }

                }
            }
            
        }

        if (placeNameText)
        {
            if (inRange)
            {
                if (placeNameTextColor.a < 1)
                {
                    // Alpha changes by deltaTime per frame, so a full fade in either direction
                    // takes about one second.
                    placeNameTextColor.a += Time.deltaTime / 1.0f;
                }
            } else
            {
                if (placeNameTextColor.a > 0)
                {
                    placeNameTextColor.a -= Time.deltaTime / 1.0f;
                }
            }

            placeNameText.color = placeNameTextColor;
        }
    }

    void FixedUpdate()
    {
        init();
        // Action is ignored while player input is paused or a cutscene locks input.
        if (PlayerGlobal.instance && !PlayerGlobal.instance.InputPaused() && !Cutscene.InputLocked())
        {
            if (timer < 0f)
            {
                timer += Time.fixedDeltaTime;
                return;
            }
            if (!triggered && inRange && Buttons.Tapped("Action"))
            {
                // A seed cost takes precedence, and soulRequirement is never checked when
                // seedRequirement is set. Example: with a cost of 3 seeds, holding 2 does nothing,
                // while holding 5 spends 3 and triggers.
                if (seedRequirement > 0)
                {
                    Debug.Log("p seeds: " + (Inventory.instance ? Inventory.instance.GetSeedCount() : -1));
                    if (Inventory.instance && Inventory.instance.GetSeedCount() >= seedRequirement)
                    {
                        Inventory.instance.ConsumeSeeds(seedRequirement);
                        setTriggered();
                    }
                } else if (soulRequirement > 0)
                {
                    if (Inventory.instance && Inventory.instance.GetSoulCount() >= soulRequirement)
                    {
                        Inventory.instance.ConsumeSouls(soulRequirement);
                        setTriggered();
                    }
                } else
                {
                    setTriggered();
                }
            }            
        }


    }

    /// <summary>
    /// Starts the reset delay, optionally pauses player input and cancels a roll, plays the confirm
    /// sound, and sets triggered, which Update turns into the shrink tween.
    /// </summary>
    void setTriggered()
    {
        if (!triggered)
        {
            resetTimer = maxResetTime;
            if (lockInput) {
                PlayerGlobal.instance.PauseInput();
                PlayerGlobal.instance.CancelRoll();
            }
            SoundEngine.Event("PromptConfirm", gameObject);
            triggered = true;
        }
    }

    /// <summary>
    /// Returning timer to 0 makes the next confirm play the full tween again; the prompt is
    /// re-shown if the player is still inside.
    /// </summary>
    void Reset()
    {
        if (!onlyOnce)
        {
            Debug.Log("RESET");
            timer = 0;
            triggered = false;
            if (inRange)
            {
                button.SetVisible(true);
            }
        }
    }

    public bool IsTriggered()
    {
        return triggered;
    }



    public void TurnOnFromPlant()
    {

    }
}
