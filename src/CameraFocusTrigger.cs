/*
 * Plays a fade-to-black camera shot when this lock unlocks. After a fade-out, it moves the camera
 * to p1, activating targetRoom if it differs from the current room. It then disables camera
 * control and hides the player, and pans from p1 to p2 over focusTime. Next it fades out again and
 * restores the room, camera position, camera control and player. Half a second later it unpauses
 * input, unlocks the BaseKey on this object and saves the game. timer counts down each stage and
 * phase advances by one each time timer expires. If every specialKey is unlocked, the hold uses
 * specialTime.
 */
using UnityEngine;

public class CameraFocusTrigger : BaseLock
{

    public GameRoom targetRoom;
    private GameRoom thisRoom;

    public float focusTime;
    public float blackOutTime;
    public AnimationCurve movementCurve;
    public Transform p1;
    public Transform p2;
    private float movementTween;
    private Vector3 focusPos;

    

    public float fadeTime = 0.6f;
    public Color fadeColor = new Color(0,0,0,1);

    private BaseKey finishedKey;

    private float timer;
    private int phase;

    public BaseKey[] specialKeys;
    public float specialTime;

    protected override void Start()
    {
        base.Start();
        focusPos = transform.position;

        // Start reads both p1 and p2 directly, so both must be assigned; the pan direction is
        // fixed here.
        movementVector = p2.position - p1.position;

        finishedKey = GetComponent<BaseKey>();
        // When the BaseKey on this object is already unlocked, the object deactivates itself so
        // the shot does not replay.
        if(finishedKey && finishedKey.IsUnlocked(true))
        {
            gameObject.SetActive(false);
            isUnlocked = true;
        }
    }

    protected override void doLoadCheck()
    {
        if (shouldUnlockImmediate())
        {
            // On load of an already-unlocked lock it opens directly and drops specialKeys, so the
            // special hold cannot apply.
            Unlock(true);
            forceOpen();
            specialKeys = null;
        }
        doneLoadCheck = true;
    }

    protected override void doUnlock()
    {
        base.doUnlock();
        Debug.Log("TRIGGER CAMERA FOCUS");

        ScreenFade.instance.SetColor(fadeColor);
        ScreenFade.instance.FadeOut(fadeTime);
        // Phase 0 waits for the fade plus the blackout before cutting to the shot.
        timer = fadeTime + blackOutTime;
        thisRoom = GameRoom.currentRoom;

        PlayerGlobal.instance.PauseInput_Cutscene();

        focusPos = transform.position;
        // When p1 is set, the cut lands on p1 rather than on this object.
        if (p1)
            focusPos = p1.position;
    }


    void checkSpecialKeys()
    {
        if(specialKeys != null && specialKeys.Length != 0)
        {
            int count = 0;
            for(int i = 0; i < specialKeys.Length; i++)
            {
                
                // Null entries count as unlocked, so an array holding only nulls also selects
                // specialTime.
                if (specialKeys[i] == null || specialKeys[i].IsUnlocked())
                {
                    count++;
                }
            }

            if (count == specialKeys.Length)
            {
                focusTime = specialTime;
                Debug.Log("HOLD FOR SPECIAL TIME");
            }
        }
    }

    Vector3 movementVector;
    Vector3 oldCamPos;

    protected override void Update()
    {
        base.Update();
        // The pan and the phase-1 hold both use focusTime, which is updated before the pan starts,
        // so the pan reaches p2 as the second fade begins.
        if (phase > 0)
        {
            updateMovement();
        }
        if (timer > 0)
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                if (phase == 0)
                {
                    phase = 1;
                    if (targetRoom != thisRoom && targetRoom != null)
                        targetRoom.ActivateRoom();
                    ScreenFade.instance.SetColor(fadeColor);
                    ScreenFade.instance.FadeIn(fadeTime);
                    // The camera position is saved for phase 2, and camera control is disabled so
                    // it does not pull the camera away from the shot.
                    oldCamPos = CameraMovementControl.instance.transform.position;
                    CameraMovementControl.instance.transform.position = focusPos;
                    CameraMovementControl.instance.enabled = false;

                    checkSpecialKeys();
                    timer = focusTime;

                    PlayerGlobal.instance.gameObject.SetActive(false);
                }
                else if (phase == 1)
                {
                    ScreenFade.instance.SetColor(Color.black);
                    ScreenFade.instance.FadeOut(fadeTime);
                    // Example: fadeTime 0.6, blackOutTime 1 and focusTime 3 give 1.6 s to the cut,
                    // a 3 s hold, 1.6 s back and 0.5 s more, so input returns about 6.7 s after
                    // unlock.
                    timer = fadeTime + blackOutTime;
                    phase = 2;
                }
                else if (phase == 2)
                {
                    phase = 3;
                    // thisRoom was captured at unlock, so the room the player started in is
                    // reactivated only when a different room was shown.
                    if(targetRoom != thisRoom && targetRoom != null)
                        thisRoom.ActivateRoom();
                    ScreenFade.instance.SetColor(Color.black);
                    ScreenFade.instance.FadeIn(fadeTime);
                    CameraMovementControl.instance.transform.position = oldCamPos;
                    CameraMovementControl.instance.enabled = true;
                    PlayerGlobal.instance.gameObject.SetActive(true);
                    timer = 0.5f;
                }
                else if (phase == 3)
                {
                    phase = 4;
                    PlayerGlobal.instance.UnPauseInput_Cutscene();
                    // The key is unlocked before saving, so the save includes it; phase 4 is final
                    // and timer stays expired.
                    if(finishedKey)
                        finishedKey.Unlock();
                    GameSave.SaveGameState();
                }
            }
        }
    }

    void updateMovement()
    {
        if(p1 != null && p2 != null)
        {
            if (movementTween < 1)
            {
                movementTween += Time.deltaTime / focusTime;
                float t = movementCurve.Evaluate(movementTween);
                focusPos = p1.position + (movementVector) * t;
                CameraMovementControl.instance.transform.position = focusPos;
            }
        }
    }
}
