/*
 * On unlock it optionally pauses input and, after a 0.1 s delay, disables camera control. It then
 * moves the camera itself from the player toward this object along movementCurve over focusTime.
 * When focusTime ends it passes the final position to CameraMovementControl with SetPosition,
 * re-enables control and unpauses input. With movingTarget set, the offset eases toward the
 * object's current position each frame. forceOpen sets phase -1, which stops doUnlock from
 * starting the sequence.
 */
using UnityEngine;

public class CameraFocusTriggerMove : BaseLock
{
    public float focusTime;
    public AnimationCurve movementCurve;
    private float movementTween;
    private Vector3 focusPos;
    private Vector3 startPos;

    private float fadeTime = 0.1f;

    private float timer;
    private int phase;

    public bool pauseInput = true;
    public bool movingTarget;

    protected override void Start()
    {
        base.Start();
        focusPos = transform.position;
    }

    protected override void forceOpen()
    {
        base.forceOpen();

        // Input is released here only when a sequence is mid-run, meaning timer is still counting.
        if (timer > 0)
        {
            PlayerGlobal.instance.UnPauseInput_Cutscene();
            CameraMovementControl.instance.enabled = true;
        }

        timer = 0;
        // Update handles only phases 0 and 1, so -1 leaves the component idle for good.
        phase = -1;
    }

    protected override void doUnlock()
    {
        base.doUnlock();
        if (phase >= 0)
        {
            Debug.Log("TRIGGER CAMERA FOCUS");

            timer = fadeTime;
            if (pauseInput)
                PlayerGlobal.instance.PauseInput_Cutscene();

            focusPos = transform.position;
            startPos = CameraMovementControl.instance.transform.position;
            movementVector = transform.position - startPos;
        }
    }

    Vector3 movementVector;
    Vector3 oldCamPos;

    protected override void Update()
    {
        base.Update();
        if (phase > 0)
        {
            updateMovement();
        }

        if(movingTarget)
        {
            // At 60 fps a rate of 2 per second closes about 3.3% of the gap each frame.
            movementVector = Vector3.Lerp(movementVector, transform.position - startPos, Time.deltaTime * 2);
        }
        if (timer > 0)
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                if (phase == 0)
                {
                    phase = 1;
                    CameraMovementControl.instance.enabled = false;
                    timer = focusTime;
                    // The offset is measured from the player, and updateMovement adds it to the
                    // player's current position, so the shot follows the player while it moves.
                    startPos = PlayerGlobal.instance.transform.position;
                    movementVector = transform.position - startPos;
                }
                else if (phase == 1)
                {
                    timer = focusTime;
                    phase = 2;
                    // Passing the final focusPos to SetPosition before re-enabling control lets
                    // the camera resume from the shot's end position.
                    CameraMovementControl.instance.SetPosition(focusPos, true);
                    CameraMovementControl.instance.enabled = true;
                    if (pauseInput)
                    {
                        PlayerGlobal.instance.UnPauseInput_Cutscene();
                    }
                }

            }
        }
    }

    void updateMovement()
    {
        if (movementTween < 1)
        {
            movementTween += Time.deltaTime / focusTime;
            float t = movementCurve.Evaluate(movementTween);
            // Example: a curve value of 0.5 puts the camera halfway from the player to this
            // object.
            focusPos = PlayerGlobal.instance.transform.position + (movementVector) * t;
            CameraMovementControl.instance.transform.position = focusPos;
        }
    }
}
