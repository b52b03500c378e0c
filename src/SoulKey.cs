/*
 * Runs the collection sequence of a soul pickup used as a ButtonTarget. Trigger pauses player
 * input, fades to a translucent black and adds to save counters. After 1.5 seconds, Update starts
 * the child NPCCharacter's speech. When the speech finishes, it fades back in, plays sounds, fires
 * the "rise" animation, and lifts the object 10 units over 2 seconds while raising shader glow,
 * then unlocks the BaseKey. DimTheLights and RevertLights fade the ambient and room light
 * separately.
 */
using UnityEngine;

public class SoulKey : ButtonTarget
{
    float startTime = 1.5f;


    float textTimer;
    NPCCharacter text;

    bool wait;
    BaseKey key;
    public Color flashColor;
    public GameObject internals;
    public AnimationCurve exitCurve;

    public Light roomLight;
    public float endIntensity;
    float startIntensity;
    Color startAmbience;

    Animator anim;

    bool isCollected;
    float riseTween;

    SkinnedMeshRenderer[] renderers;
    AILookAtIK lookIk;
   
    MaterialPropertyBlock _propBlock;
    // Start is called before the first frame update
    void Start()
    {
        startAmbience = RenderSettings.ambientLight;
        if (roomLight)
        {
            
            startIntensity = roomLight.intensity;
        }

        var withKey = GetComponentInChildren<NPCCharacter>();

        // If the key unlocked by the first speech entry is already saved, the soul was collected
        // before and is removed. speech_id must have at least one entry.
        if (withKey != null && withKey.speech_id[0] != null && GameSave.GetSaveData().IsKeyUnlocked(withKey.speech_id[0].unlocks))
        {
            Destroy(gameObject);
        }

        anim = GetComponentInChildren<Animator>();

        renderers = GetComponentsInChildren<SkinnedMeshRenderer>();

        lookIk = GetComponentInChildren<AILookAtIK>();

        // The rise is measured from this spawn position.
        startPos = transform.position;

        _propBlock = new MaterialPropertyBlock();
    }

    public override void Trigger()
    {
        base.Trigger();

        text = GetComponentInChildren<NPCCharacter>();

        key = GetComponent<BaseKey>();


        PlayerGlobal.instance.PauseInput_Cutscene();

        if(lookIk)
        lookIk.SetMasterWeight(0f);


        ScreenFade.instance.SetColor(new Color(0, 0, 0, .75f));

        ScreenFade.instance.FadeOut(1.5f);


        // Matches the 1.5 second fade, so the speech starts once the screen has darkened.
        textTimer = 1.5f;

        // Each Trigger adds 1 to the shared soul count and, if counterKeyId is set, to that key
        // too.
        GameSave.GetSaveData().AddToCountKey("crow_soul_count",1);

        if (counterKeyId != "")
        {
            GameSave.GetSaveData().AddToCountKey(counterKeyId, 1);
        }
       
        
    }

    public string counterKeyId;

    Vector3 startPos;
    Color tweenColor;

    float dimLightsTween;
    // Update is called once per frame
    void Update()
    {
        // riseTween goes from 0 to 1 in 2 seconds; exitCurve shapes the 10-unit climb.
        if (isCollected && riseTween < 1f)
        {
            riseTween += Time.deltaTime / 2f;
            transform.position = Vector3.Lerp(startPos, startPos + Vector3.up * 10f, exitCurve.Evaluate(riseTween));

            tweenColor.r = flashColor.r;
            tweenColor.g = flashColor.g;
            tweenColor.b = flashColor.b;
            tweenColor.a = Mathf.Lerp(flashColor.a, 0f, riseTween);

            for(int i = 0; i < renderers.Length; i++)
            {
                renderers[i].GetPropertyBlock(_propBlock);
              
               // Glow rises from 10 to 20 over the climb; the noise direction follows the curve
               // scaled by 5.
               _propBlock.SetFloat("_Glow", 10f + riseTween * 10f);
                _propBlock.SetFloat("_NoiseDirection", exitCurve.Evaluate(riseTween)*5f);
                renderers[i].SetPropertyBlock(_propBlock);
            }

            // The frame riseTween reaches 1 is the last frame this block runs, so Unlock is called
            // once.
            if(riseTween >= 1f && key)
            {
                key.Unlock();
            }

        }

        if (wait)
        {
            // wait is set only after text.Trigger, and isCollected makes this block run once.
            if (text.IsFinished() && !isCollected)
            {
                SoundEngine.Event("CrowGhostFly", gameObject);

                ScreenFade.instance.FadeIn(1f);

                SoundEngine.Event("CrowSoulResume",gameObject);
                if (anim)
                {
                    anim.SetTrigger("rise");
                }
                
                isCollected = true;
            }
        }
        else
        {
            // textTimer counts down from the value set in Trigger; it is zero until Trigger runs.
            if (textTimer > 0)
            {
                textTimer -= Time.deltaTime;

                if (textTimer <= 0)
                {
                    text.Trigger();
                    wait = true;

                }
            }
        }


        // The tween runs from 1 to 0 over 4 seconds, so the lerp amount 1 - dimLightsTween goes
        // from 0 to 1.
        if(dimLightsTween > 0f)
        {
            dimLightsTween -= Time.deltaTime / 4f;
            RenderSettings.ambientLight = Color.Lerp(startAmbience, Color.black, (1f-dimLightsTween));

            if (roomLight)
            {
                roomLight.intensity = Mathf.Lerp(startIntensity, endIntensity, (1f - dimLightsTween));
            }
        }

    }




    public void DimTheLights()
    {
        dimLightsTween = 1f;
    }

    public void RevertLights()
    {
        // Snaps straight back to the values captured in Start.
        RenderSettings.ambientLight = startAmbience;
        if (roomLight)
        {
            roomLight.intensity = startIntensity;
        }
    }
}
