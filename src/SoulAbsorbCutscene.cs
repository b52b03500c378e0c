/*
 * Runs a cutscene in stages that other code calls in order. StartCutscene heals the player if
 * alive, hides the player, the current room and the UI, sets the depth-of-field focus and turns
 * the ambient light black. Update then dissolves the keyhole in over keyholeAppearTime. Finish or
 * FinishFinal fades the screen and starts fadeTimer, which puts the saved ambient light back.
 * EndCutscene or EndCutsceneFinal fades in, disables this object and the deactivateList, restores
 * the player and the room, and activates graveDiggerCutscene.
 */
using UnityEngine;

public class SoulAbsorbCutscene : MonoBehaviour
{
    /// <summary>
    /// Guards StartCutscene so it runs once; a second run would overwrite oldAmbience with the
    /// black ambient set by the first.
    /// </summary>
    bool isPlaying;
    float keyholeTween;
    public MeshRenderer keyholeRenderer;
    public float keyholeAppearTime;
    Material keyholeMaterial;
    Color oldAmbience;
    float fadeTimer;
    Color soulColor = new Color(255f/255f, 225f/255f, 235f/255f);

    public Transform dofTarget;
    public GameObject graveDiggerCutscene;
    public GameObject[] deactivateList;

    void Start()
    {
        if (keyholeRenderer)
        {
            // Uses the shared material, so the dissolve value is written to every renderer using
            // it. Start sets it fully dissolved, because keyholeTween begins at 0 and 1 - 0 gives
            // 1.
            keyholeMaterial = keyholeRenderer.sharedMaterial;
        }
        if (keyholeMaterial)
        {
            keyholeMaterial.SetFloat("_DissolveAmount", 1f - keyholeTween);
        }
    }

    void Update()
    {
        if (isPlaying)
        {
            if (keyholeTween < 1)
            {
                // Example: with keyholeAppearTime 2 the tween reaches 1 after about two seconds;
                // the last step can overshoot 1 slightly.
                keyholeTween += Time.deltaTime / keyholeAppearTime;
            }
            if (keyholeMaterial)
            {
                keyholeMaterial.SetFloat("_DissolveAmount", 1f - keyholeTween);
            }

            if (fadeTimer > 0)
            {
                fadeTimer -= Time.deltaTime;
                // Finish sets the timer just under the fade length it passes (2.9 against 3.0), so
                // the ambient light comes back shortly before that fade ends.
                if (fadeTimer <= 0)
                {
                    RenderSettings.ambientLight = oldAmbience;
                }
            }
        }
    }

    public void StartCutscene()
    {
        if (!isPlaying)
        {
            isPlaying = true;
            if (PlayerGlobal.instance && PlayerGlobal.instance.IsAlive())
            {
                PlayerGlobal.instance.HealToFull();
            }

            // The player is deactivated whether or not it was alive; only the heal depends on
            // IsAlive.
            PlayerGlobal.instance.gameObject.SetActive(false);
            GameRoom.currentRoom.gameObject.SetActive(false);
            UI_Control.HideUI();

            if (dofTarget)
            {
                PostprocessingControl.instance.SetFocusPoint(dofTarget, 50);
            }

            oldAmbience = RenderSettings.ambientLight;
            RenderSettings.ambientLight = Color.black;
        }
    }

    public void Finish()
    {
        ScreenFade.instance.SetColor(Color.white, false);
        ScreenFade.instance.FadeOut(3.0f, true);
        fadeTimer = 2.9f;
    }

    public void EndCutscene()
    {
        ScreenFade.instance.SetColor(Color.white, false);
        ScreenFade.instance.FadeIn(1.0f, true);
        // Disabling this object stops Update, so if fadeTimer has not run out yet the saved
        // ambient light is not restored.
        gameObject.SetActive(false);

        for (int i = 0; i < deactivateList.Length; i++)
        {
            deactivateList[i].SetActive(false);
        }

        PlayerGlobal.instance.gameObject.SetActive(true);
        GameRoom.currentRoom.gameObject.SetActive(true);

        Debug.Log("Play gravedigger cutscene");
        graveDiggerCutscene.SetActive(true);
        graveDiggerCutscene.GetComponent<Cutscene>().Trigger();
    }

    public void FinishFinal()
    {
        ScreenFade.instance.SetColor(soulColor, false);
        ScreenFade.instance.FadeOut(0.05f, true);
        // The fade and the timer are both 0.05 seconds, so the ambient light is restored almost at
        // once.
        fadeTimer = 0.05f;
    }

    public void EndCutsceneFinal()
    {
        ScreenFade.instance.SetColor(soulColor, false);
        ScreenFade.instance.FadeIn(1.5f, true);
        gameObject.SetActive(false);

        for (int i = 0; i < deactivateList.Length; i++)
        {
            deactivateList[i].SetActive(false);
        }

        PlayerGlobal.instance.gameObject.SetActive(true);
        GameRoom.currentRoom.gameObject.SetActive(true);

        Debug.Log("Play ending cutscene");
        // Unlike EndCutscene, this only activates the object and does not call Trigger on its
        // Cutscene.
        graveDiggerCutscene.SetActive(true);
    }

    public void HideUi()
    {
        UI_Control.HideUI();
    }
}
