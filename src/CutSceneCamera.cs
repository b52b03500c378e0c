/*
 * Runs a boss intro cutscene on its own camera and hands control to the fight when it ends or is
 * skipped. StartCutscene swaps the main camera for thisCamera, fires the model's start trigger,
 * moves the player to the spawn point and pauses input. StartFight reverses the camera and input
 * changes, starts the boss and shows the UI. Skipping calls EndAnimation and StartFight together
 * and then sets the level area sound state to Boss.
 */
using UnityEngine;

public class CutSceneCamera : MonoBehaviour
{
    public _BOSS boss;
    bool cutsceneStarted = false;
    public Animator modelAnim;
    public Animator thisAnimator;
    public string startTrigger;

    public Camera thisCamera;
    public Transform playerSpawnPoint;

    public GameObject[] disableOnStartFight;
    
    public void StartCutscene()
    {
        // cutsceneStarted makes repeated calls do nothing.
        if(!cutsceneStarted)
        {
            thisAnimator.enabled = true;
            cutsceneStarted = true;
            CameraMovementControl.instance.DisableMainCamera();
            modelAnim.SetTrigger(startTrigger);
            thisCamera.enabled = true;
            thisCamera.gameObject.SetActive(true);
            
            PlayerGlobal.instance.SetPosition(playerSpawnPoint.position, false, false);
            PlayerGlobal.instance.SetRotation(playerSpawnPoint.rotation);

            PlayerGlobal.instance.PauseInput_Cutscene();
        }
    }

    float anyKeyWaitBuffer = 0.2f;

    void Update()
    {
        // Input is ignored for the first 0.2 seconds of updates; after that, any held key or
        // button skips.
        if(anyKeyWaitBuffer > 0f)
        {
            anyKeyWaitBuffer -= Time.deltaTime;
            return;
        }

        if(Input.anyKey)
        {
            skipCutscene();
        }
    }

    void skipCutscene()
    {
        EndAnimation();
        StartFight();
        
        // Destroy takes effect at the end of the frame, so EndAnimation's own Destroy does not
        // stop StartFight or the sound state call below from running.
        Destroy(this);

        SoundEngine.SetState("LevelArea", "Boss", false);
    }

    /// <summary>
    /// These one-line public methods pass a single value or action on to the model animator, sound
    /// engine, screen fade or UI.
    /// </summary>
    public void TriggerAnim(string value)
    {
        modelAnim.SetTrigger(value);
    }

    public void SetLevelArea(string value)
    {
        SoundEngine.SetState("LevelArea", value, false);
    }

    public void SendWwiseEvent(string value)
    {
        SoundEngine.Event(value, null);
    }

    public void StartFight()
    {
        Debug.Log("Start Fight!");

        PlayerGlobal.instance.UnPauseInput_Cutscene();

        thisCamera.gameObject.SetActive(false);

        CameraMovementControl.instance.EnableMainCamera(false);

        boss.StartFight();
        ShowUI();
    }

    public void EndAnimation()
    {
        int i; for(i=0;i<disableOnStartFight.Length;i++)
        {
            disableOnStartFight[i].SetActive(false);
        }

        thisAnimator.enabled = false;
        Destroy(this);
    }

    public void FadeOut()
    {
        ScreenFade.instance.FadeOut(0.05f, true, null);
    }

    public void FadeIn()
    {
        thisCamera.enabled = false;
        ScreenFade.instance.FadeIn(0.05f, true, null);
    }
    
    public void DisableCamera()
    {
        thisCamera.enabled = false;
    }

    public void HideUI()
    {
        UI_Control.HideUI();
    }

    public void ShowUI()
    {
        UI_Control.ShowUI();
    }
}
