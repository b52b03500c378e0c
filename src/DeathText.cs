/*
 * Plays the death sequence once the player is no longer alive. Over delayDeathTime it zooms the
 * virtual camera's field of view from its current value toward 6. It then shows the death text,
 * hides the regular UI, picks a respawn door, scales the text up and shakes the screen. After
 * textTime it fades to black, waits about a second, then either opens a retry prompt or respawns
 * directly. The Yes and No handlers start one-second countdowns that FixedUpdate turns into Retry
 * or Leave.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DeathText : MonoBehaviour
{
    public float shakeIntensity;
    public float textShakeIntensity; 
    public float cameraFov;
    public float delayDeathTime; 
    public float textTime;
    public GameObject textObj;
    public GameObject uiObject;

    private float timer;
    private float restartTimer;
    private bool active;
    private Vector3 basePosition;
    /// <summary>
    /// Found under CameraMovementControl in Start; its lens field of view is written directly
    /// throughout the sequence.
    /// </summary>
    private Cinemachine.CinemachineVirtualCamera theCamera;
    
    public UIPrompt retryPrompt;
    private bool restarted;
    private bool fullyRestarted;

    /// <summary>
    /// Countdowns in seconds, set to 1 by the prompt buttons; FixedUpdate calls Retry or Leave when
    /// each one reaches zero.
    /// </summary>
    private float yesClicked, noClicked;

    /// <summary>
    /// Seconds of black after the fade-out starts; it is never refilled, so the sequence runs once
    /// for this component.
    /// </summary>
    private float blackWaitTimer = 1.0f;

    float saturation = 1;

    /// <summary>
    /// A negative value means the starting field of view has not been captured yet.
    /// </summary>
    float startFov = -1;

    /// <summary>
    /// Grows by 0.01 per second while the text is up; for example, after 3 s the scale is 1.03.
    /// </summary>
    float scale = 1;

    void OnDisable()
    {
    }

    void Start ()
    {
        theCamera = CameraMovementControl.instance.GetComponentInChildren<Cinemachine.CinemachineVirtualCamera>();
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (PlayerGlobal.instance && !PlayerGlobal.instance.IsAlive())
        {
            if (timer < delayDeathTime)
            {
                if (saturation > 0.4f)
                {
                    saturation -= Time.deltaTime / 2;
                }

                // Fraction of the delay elapsed. Example: with delayDeathTime 2, after 1 s the
                // field of view is halfway between its start and 6.
                float deathDelayScale = timer / delayDeathTime;


                if (startFov < 0)
                {
                    startFov = theCamera.m_Lens.FieldOfView;
                }

                theCamera.m_Lens.FieldOfView = Mathf.Lerp(startFov, 6, deathDelayScale);

                timer += Time.deltaTime;
            }
            else
            {
                // One-time switch from the zoom phase to the text phase.
                if (!active)
                {
                    if (AreaName.lastShown != null)
                    {
                        AreaName.lastShown.ForceStop();
                    }
                    active = true;
                    textObj.SetActive(true);

                    if (uiObject)
                    {
                        uiObject.SetActive(false);
                    }

                    SoundEngine.Event("DeathScreen", gameObject);
                    basePosition = textObj.transform.position;

                    Debug.Log("Try set respawn to default scene door, curr room:" + GameRoom.currentRoom);
                    // Prefers the current room's shortcut door when unlocked, otherwise the
                    // scene's default door when unlocked; if neither is unlocked, no respawn door
                    // is set here.
                    if (GameRoom.currentRoom && GameRoom.currentRoom.shortcutDoor != null && GameRoom.currentRoom.shortcutDoor.IsUnlocked())
                    {
                        GameRoom.currentRoom.shortcutDoor.SetAsRespawnDoor();
                    }
                    else if (EnvironmentMeshControl.instance.defaultSceneDoor && EnvironmentMeshControl.instance.defaultSceneDoor.IsUnlocked())
                    {
                        EnvironmentMeshControl.instance.defaultSceneDoor.SetAsRespawnDoor();
                    }
                    

                    
                }
            }
        }

        if (active)
        {
            updateDead();
        }
    }

    void FixedUpdate()
    {
        if (yesClicked > 0)
        {
            yesClicked -= Time.fixedDeltaTime;
            if (yesClicked <= 0)
            {
                RespawnPrompter.instance.Retry();
            }
        }

        if (noClicked > 0)
        {
            noClicked -= Time.fixedDeltaTime;
            if (noClicked <= 0)
            {
                RespawnPrompter.instance.Leave();
            }
        }
    }

    private void updateDead()
    {
        if (!fullyRestarted)
        {
            // Scale is applied before it grows, so the first active frame uses exactly 1.
            transform.localScale = new Vector3(scale, scale, 1);
            scale += Time.deltaTime * 0.01f;


            if (shakeIntensity > 0)
            {
                ScreenShake.Shake(shakeIntensity, 16, shakeIntensity);
            }
            // Replaces the zoomed field of view with cameraFov on every frame while the text is
            // up.
            theCamera.m_Lens.FieldOfView = cameraFov;
            Vector3 v = basePosition;
            v.x /= Screen.width;
            v.y /= Screen.height;
            v.x += Random.Range(-0.001f, 0.001f) * textShakeIntensity;
            v.y += Random.Range(-0.001f, 0.001f) * textShakeIntensity;
            v.x *= Screen.width;
            v.y *= Screen.height;
            textObj.transform.position = v;
            if (!restarted)
            {                
                restartTimer += Time.deltaTime;
                // Once the text has been shown for textTime, a near-instant fade to black starts.
                if (restartTimer >= textTime)
                {
                    restarted = true;
                    ScreenFade.instance.fadeColor = Color.black;
                    ScreenFade.instance.FadeOut(0.01f);
                }
            } else if (!fullyRestarted)
            {
                // The death text is turned off once the fade has finished, leaving only black.
                if (!ScreenFade.instance.IsFading())
                {
                    textObj.SetActive(false);
                }
                blackWaitTimer -= Time.deltaTime;
                // blackWaitTimer starts at 1, so the retry prompt or the respawn comes about one
                // second after the fade began.
                if (blackWaitTimer <= 0)
                {
                    scale = 1;
                    transform.localScale = new Vector3(scale, scale, 1);
                    fullyRestarted = true;

                    // Scenes flagged by RespawnPrompter get the retry prompt; otherwise
                    // GameSceneManager respawns at once.
                    if (RespawnPrompter.RespawnPromptScene())
                    {
                        openRetryPrompt();
                    } else
                    {
                        GameSceneManager.instance.Respawn();
                    }

                    // FadeOut(0) zeroes the fade timer and keeps the image enabled, so the screen
                    // holds its last drawn black until something fades it in.
                    ScreenFade.instance.FadeOut(0);
                }
            }
        }
    }

    void openRetryPrompt()
    {
        if (retryPrompt)
        {
            retryPrompt.GainFocus(true);
            // AI is paused while the retry prompt has focus.
            AI_Brain.Pause();
        }
    }

    public void PromptClicked_Yes()
    {
        // The prompt loses focus now, and Retry runs one second later from FixedUpdate.
        yesClicked = 1.0f;
        retryPrompt.LoseFocus(false);
    }

    public void PromptClicked_No()
    {
        noClicked = 1.0f;
        retryPrompt.LoseFocus(false);
    }
}
