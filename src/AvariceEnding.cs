/*
 * A lock that ends the encounter when it is unlocked. End runs once, and only while the player is
 * alive. It makes the player invulnerable, starts loading nextScene, and fades the screen to white
 * over fadeTime. It also blocks pausing, unlocks a BaseKey on the same object, and plays a sound.
 */
using UnityEngine;

public class AvariceEnding : BaseLock
{
    public string nextScene;
    public Light theLight;
    public float fadeTime;
    public float minIntensity=0.8f;
    public float maxIntensity=0.8f;
    private BaseKey key;
    public AnimationCurve curve;
    private bool ended;
    private float timer;

    protected override void Update()
    {
        base.Update();

        if(ended)
        {
            // timer reaches 1 after fadeTime seconds; the curve maps it to a blend of the light
            // from 0.8 up to maxIntensity.
            timer+=Time.deltaTime/fadeTime;

            theLight.intensity = Mathf.Lerp(0.8f,maxIntensity,curve.Evaluate(timer));
        }
    }

    public void End()
    {
        if(!ended && PlayerGlobal.instance.IsAlive())
        {
            ended = true;

            PlayerGlobal.instance.SetGodMode(true);

            GameSceneManager.LoadSceneFadeOut(nextScene,1.0f,true);

            ScreenFade.instance.SetColor(Color.white,false);
            ScreenFade.instance.FadeOut(fadeTime);

            UIMenuPauseController.instance.SetCanPause(false);

            key = GetComponent<BaseKey>();

            if(key)
            {
                key.Unlock();
            }

            SoundEngine.Event("AvariceLastKill");
        }
    }

    void OnDestroy()
    {
        // Pausing is switched back on when this object is destroyed, since End turned it off.
        if(UIMenuPauseController.instance)
        {
            UIMenuPauseController.instance.SetCanPause(true);
        }
    }

    protected override void doUnlock()
    {
        base.doUnlock();
        End();
    }
}
