/*
 * Hands the view to a child camera and back, hiding the switch behind a screen fade. GainFocus and
 * LoseFocus record the wanted state in willGainFocus and start a fade-out, either at once or after
 * a wait. Update performs the actual switch in setActive once the wait has run out or ScreenFade
 * reports that the fade has finished. setActive always ends by fading the screen back in over 0.4
 * seconds.
 */
using UnityEngine;

public class SwitchCamera : MonoBehaviour
{
    Camera cameraObject;

    public bool disableInput;

    // Start is called before the first frame update
    void Start()
    {
        cameraObject = GetComponentInChildren<Camera>();

        // The child camera starts inactive, so the main camera is shown until GainFocus.
        cameraObject.gameObject.SetActive(false);
    }

    bool willGainFocus;

    bool fading;
    float waitTimer;
    float fadeTimer;

    void Update()
    {
        // With a wait, the fade-out only starts when waitTimer runs out; with no fade time, the
        // switch happens at that point instead.
        if(waitTimer > 0f)
        {
            waitTimer -= Time.deltaTime;
            if(waitTimer <= 0f)
            {
                if(fadeTimer > 0f)
                {
                    ScreenFade.instance.FadeOut(fadeTimer, true, null);
                }
                else
                {
                   setActive(willGainFocus);
                }
            }
        }
        else if(fading && !ScreenFade.instance.IsFading())
        {
            setActive(willGainFocus);
        }
    }

    public void GainFocus(float fadeTime = 0.4f, float wait = 0f)
    {

        Debug.Log("GAIN FOCUS");
        // Repeated requests for the same state are ignored, because willGainFocus holds the last
        // request.
        if(!willGainFocus)
        {
            fading = true;

            waitTimer = wait;
            fadeTimer = fadeTime;
            if(waitTimer <= 0f && fadeTime > 0f)
            {
                ScreenFade.instance.FadeOut(fadeTime, true, null);
            }
            else if(waitTimer <= 0f)
            {
                setActive(true);
            }

            willGainFocus = true;
        }
    }

    public void LoseFocus(float fadeTime = 0.4f, float wait = 0f)
    {

        Debug.Log("LOSE FOCUS");
        if(willGainFocus)
        {
            fading = true;

            waitTimer = wait;
            fadeTimer = fadeTime;
            if(waitTimer <= 0f && fadeTime > 0f)
            {
                ScreenFade.instance.FadeOut(fadeTime, true, null);
                
            }

            willGainFocus = false;
        }   
    }

    void setActive(bool a)
    {
        fading = false;

        cameraObject.gameObject.SetActive(a);
        
        if(a)
        {
            CameraMovementControl.instance.DisableMainCamera();

            if(disableInput)
            {
                PlayerGlobal.instance.PauseInput_Cutscene();
            }
        }
        else
        {
            CameraMovementControl.instance.EnableMainCamera(true);

            if(disableInput)
            {
                PlayerGlobal.instance.UnPauseInput_Cutscene();
            }
        }   

        ScreenFade.instance.FadeIn(0.4f, true, null); 
    } 
}
