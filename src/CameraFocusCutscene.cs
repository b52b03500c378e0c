/*
 * Runs a short camera cutscene when this lock unlocks. It pauses player input, then ramps a focus
 * point at this object from zero to maxStrength over moveTime along movementCurve, and hands it to
 * CameraMovementControl every frame. Once the ramp is done it waits speechDelay, triggers
 * targetSpeech, and calls End when that speech reports completion. End unlocks finishedKey and
 * ramps the strength back down, and input is restored when it reaches zero. phase drives Update: 1
 * ramps in and holds, 3 ramps out, and 0 is idle. The ramps use unscaled time, so Time.timeScale
 * does not slow them.
 */
using UnityEngine;

public class CameraFocusCutscene : BaseLock
{

   

    public ButtonTarget targetSpeech;

    public float moveTime;
    public AnimationCurve movementCurve;
    private float movementTween;
    private Vector3 focusPos;
    private Vector3 startPos;

    public BaseKey finishedKey;

    private float timer;
    private int phase;

    public float maxStrength = 1;

    public float speechDelay;

    /// <summary>
    /// One focus point object is reused for the whole cutscene: pos is fixed at unlock and str
    /// follows the curve, and the same instance is passed to AddFocusPoint each frame.
    /// </summary>
    CameraMovementControl.CamFocusPoint camFocusPoint = new CameraMovementControl.CamFocusPoint();

	protected override void Start () {
        base.Start();
        focusPos = transform.position;
        Debug.Log("Start CamFocusCutscene - Phase: " + phase);
	}
	
	protected override void doUnlock () {
        // didUnlock is never reset, so the input pause, start position and phase 1 are set up once
        // per object even if the lock unlocks again.
        if (!didUnlock)
        {
            base.doUnlock();
            timer = moveTime;
            PlayerGlobal.instance.PauseInput_Cutscene();
            focusPos = transform.position;
            startPos = CameraMovementControl.instance.transform.position;
            // The vector runs from the camera's position at the moment of unlock to this object.
            movementVector = transform.position - startPos;
            camFocusPoint.pos = transform.position;
            phase = 1;
            didUnlock = true;
            Debug.Log("CamFocusCutscene - Phase: " + phase);
        }
    }

    /// <summary>
    /// End the cutscene
    /// </summary>
    public void End()
    {
        // phase 3 makes Update ramp movementTween down from wherever it is; finishedKey is
        // unlocked right away, not when the ramp-out ends.
        timer = moveTime;
        phase = 3;
        Debug.Log("CamFocusCutscene - Phase: " + phase);
        if(finishedKey != null)
            finishedKey.Unlock();
    }

    Vector3 movementVector;
    Vector3 oldCamPos;
    bool didUnlock;
    bool didTrigger;

    protected override void Update()
    {
        base.Update();
        if (phase == 1)
        {
            updateMovement();
        }
        else if (phase == 3)
        {
            updateMovementBack();
        }
    }

    void updateMovement()
    {
        if (movementTween < 1)
        {
            // Example: moveTime 2 adds 0.5 per real second, so the ramp takes 2 seconds; the last
            // step can push movementTween slightly past 1.
            movementTween += Time.unscaledDeltaTime / moveTime;
            float strengthTween = movementCurve.Evaluate(movementTween);
            focusPos = startPos + (movementVector) * strengthTween;
            camFocusPoint.str = strengthTween * maxStrength;
        }
        else
        {
            if (targetSpeech)
            {
                if (targetSpeech.IsCompleted())
                {
                    End();
                }
                else
                {
                    if (!didTrigger)
                    {
                        if (speechDelay > 0)
                        {
                            // The field itself is consumed in scaled time, so the delay runs only
                            // once.
                            speechDelay -= Time.deltaTime;
                        }
                        else
                        {
                            didTrigger = true;
                            targetSpeech.Trigger();
                        }
                    }
                }
            }

        }
        // The point is submitted on every frame of phase 1, including after the ramp, so the
        // camera stays held on the target while the speech plays.
        if (CameraMovementControl.instance)
            CameraMovementControl.instance.AddFocusPoint(camFocusPoint);
    }

    void updateMovementBack()
    {
        if (movementTween > 0)
        {
            movementTween -= Time.unscaledDeltaTime / moveTime;
            float strengthTween = movementCurve.Evaluate(movementTween);
            camFocusPoint.str = strengthTween * maxStrength;

            if (CameraMovementControl.instance)
                CameraMovementControl.instance.AddFocusPoint(camFocusPoint);
        }
        else
        {
            // movementTween is zeroed because the last step can leave it slightly below 0.
            phase = 0;
            movementTween = 0;
            PlayerGlobal.instance.UnPauseInput_Cutscene();
        }
    }
}
