/*
 * Animates a sibling CameraFocusObject's strength along focusStrength over maxTime seconds after
 * this lock unlocks, optionally pausing player input for that span. A lock found already unlocked
 * at load skips the animation by pushing timer past its end. Disabling the component mid-animation
 * jumps to the end and zeroes the strength.
 */
using UnityEngine;

public class CameraFocusObject_Unlock : BaseLock
{
    public AnimationCurve focusStrength;
    public float maxTime;
    CameraFocusObject focus;
    public bool lockPlayerInput;
    float timer;
    bool unlocked;

    protected override void doLoadCheck()
    {
        doneLoadCheck = true;
        if (shouldUnlockImmediate())
        {
            Debug.Log("CAM UNLOCK LOADED AND UNLOCKED: " + name);
            unlocked = true;
            // Any timer of 1 or more skips the animation in Update, leaving the focus strength as
            // it is.
            timer = 999;
        }
    }

    protected override void Start () {
        base.Start();
        focus = GetComponent<CameraFocusObject>();
	}

    protected override void Update()
    {
        base.Update();
        if (unlocked)
        {
            if (timer < 1)
            {
                // The pause is requested on every frame of the animation and released on the frame
                // timer reaches 1.
                if(lockPlayerInput)
                    PlayerGlobal.instance.PauseInput_Cutscene();

                timer += Time.deltaTime / maxTime;
                if(timer >= 1 && lockPlayerInput)
                    PlayerGlobal.instance.UnPauseInput_Cutscene();

                float strength = focusStrength.Evaluate(timer);
                focus.strength = strength;
            }
        }
    }

    private void OnDisable()
    {
        if (unlocked)
        {
            // Forcing timer to 1 stops the animation if the object is re-enabled.
            if (timer < 1 && lockPlayerInput)
                PlayerGlobal.instance.UnPauseInput_Cutscene();
            timer = 1;
            focus.strength = 0;
        }
    }

    protected override void doUnlock()
    {
        if(!unlocked)
        {
            base.doUnlock();
            
            unlocked = true;
            timer = 0;
        }
    }
}
