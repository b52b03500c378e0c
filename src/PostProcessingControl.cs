/*
 * Singleton that drives post-processing from the PostProcessVolume's shared profile, the
 * PostProcessLayer and the HBAO component on this object. init runs once, so public setters call
 * it first and work even before Start. Each frame Update eases a focus distance and focal length
 * towards either the distance to a focus transform or the defaults, then writes them into depth of
 * field through UpdateCamDistance. UpdateCamDistance skips one call after OverrideDofValues.
 * Update also advances the chromatic-aberration flicker started by ShakeChromatic. Fog colour can
 * fade in a coroutine, and that coroutine turns fog off at the end when the target alpha is zero.
 */
using InControl;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class PostprocessingControl : MonoBehaviour
{
    /// <summary>
    /// Focal length that Update eases towards while a focus object is set; it drifts back to 90
    /// while none is set.
    /// </summary>
    float shortFocalLength = 90;
    /// <summary>
    /// Multiplies the easing rate, which is Time.deltaTime * 4 * dofSpeed per frame.
    /// </summary>
    float dofSpeed = 1;
    /// <summary>
    /// The last Awake wins; OnDestroy clears it only if this component still holds it.
    /// </summary>
    public static PostprocessingControl instance;

    PostProcessVolume postProcessVolume;
    PostProcessLayer ppLayer;
    DepthOfField dof;
    public GameObject turnOnThisToo;
    Fog fogControl;
    ChromaticAberration chromatic;
    
    HBAO aoLayer;
    Camera cam;
    Transform focusObject;

    bool didInit = false;
    /// <summary>
    /// Set by OverrideDofValues and consumed by the next UpdateCamDistance call, which then writes
    /// nothing so the overridden values survive that update.
    /// </summary>
    bool overrideThisFrame = false;

    /// <summary>
    /// Flicker state: peak multiplier, duration in seconds, a tween running from 1 down to 0, and a
    /// sign that flips every frame.
    /// </summary>
    float _chromaShakeMax;
    float _chromaShakeTime;
    float _chromaShakeTween;
    float _chromaShakeInvertor;

    /// <summary>
    /// Eased values that Update writes into depth of field every frame.
    /// </summary>
    float focusDistance;
    float focalLength;

    Color fogColor;
    float fogMinDist;
    float fogMaxDist;

    float fogMinDistTween;

   
    /// <summary>
    /// Cached anti-aliasing state; it only matches the layer after a setter runs or GetAAState
    /// re-reads the mode.
    /// </summary>
    bool aa = true;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Each TryGetSettings leaves its field null when the profile lacks that effect. A
    /// PostProcessVolume component is required, because sharedProfile is read without a check.
    /// </summary>
    void init()
    {
        if (!didInit)
        {
            // Set before any other work because SetChromaticValue below calls SetChromatic, which
            // calls init again; the flag ends that loop at once.
            didInit = true;
            cam = GetComponentInChildren<Camera>();

            postProcessVolume = GetComponent<PostProcessVolume>();
            ppLayer = GetComponent<PostProcessLayer>();
            aoLayer = GetComponent<HBAO>();

            if (postProcessVolume.sharedProfile.TryGetSettings<DepthOfField>(out dof))
            {
                Debug.Log(dof.focusDistance.value);
            }
            if (postProcessVolume.sharedProfile.TryGetSettings<ChromaticAberration>(out chromatic))
            {
                Debug.Log("CHROMATIC GET");
            }
            // 0.03 is above the 0.01 cut-off, so this also switches the effect on at its baseline
            // strength.
            SetChromaticValue(0.03f);


            if (postProcessVolume.sharedProfile.TryGetSettings<Fog>(out fogControl))
            {


                Debug.Log("Fog Loaded");
                // A colour with alpha 1 marks the fog component active, but the next line leaves
                // its enabled parameter off until SetFogStartDistance turns it on.
                SetFogColor(new Color(0.5f, 0.5f, 0.5f, 1));
                fogControl.enabled.value = false;
            }

            // defaultDofFocusDistance is a serialized field, so it already holds its inspector
            // value here.
            focusDistance = defaultDofFocusDistance;
            focalLength = 300;
        }
    }
    void Start()
    {
        init();
    }

    public void SetFocalLength(float fl)
    {
        shortFocalLength = fl;
    }

    public void UpdateCamDistance(float distance)
    {
        init();

        if (overrideThisFrame)
        {
            overrideThisFrame = false;
            return;
        }

        if (dof != null)
        {
            // The BoolParameter converts to its value, so writes happen only while the profile's
            // depth-of-field toggle is on.
            if (dof.enabled)
            {
                dof.focusDistance.value = distance;
                dof.focalLength.value = focalLength;
            }
        }

     
    }

    /// <summary>
    /// Settings are fetched again on each call. Because the flag holds for only one update, the
    /// override must be repeated every frame to last.
    /// </summary>
    public void OverrideDofValues(float distance, float focLen)
    {
        init();
        if (postProcessVolume.sharedProfile.TryGetSettings<DepthOfField>(out dof))
        {
            if (dof != null)
            {
                if (dof.enabled)
                {
                    overrideThisFrame = true;
                    dof.focusDistance.value = distance;
                    dof.focalLength.value = focLen;
                }
            }
        }
    }

    public void SetChromatic(bool value)
    {
        init();

        if (chromatic)
        {
            chromatic.enabled.value = value;
        }
       
    }

    /// <summary>
    /// An intensity at or below 0.01 switches the effect off, and anything above it switches it on.
    /// Before init has found the effect, the intensity write is skipped.
    /// </summary>
    public void SetChromaticValue(float value)
    {
      
        if (chromatic)
        {
            chromatic.intensity.value = value;
        }

        if (value <= 0.01f)
        {
            SetChromatic(false);
        }
        else
        {
            SetChromatic(true);
        }
    }

    /// <summary>
    /// Calling this again restarts the flicker from full strength.
    /// </summary>
    public void ShakeChromatic(float value, float time)
    {
        _chromaShakeInvertor = 1;
        _chromaShakeTween = 1f;
        _chromaShakeMax = value;
        _chromaShakeTime = time;
    }

    void updateChromaShake()
    {
        if (_chromaShakeTween > 0)
        {
            _chromaShakeTween -= Time.deltaTime / _chromaShakeTime;
            // With tween t and alternating sign s, v = 0.03 + (s*t*0.5 + 0.5) * t. At t = 0.8 this
            // gives 0.75 on one frame and 0.11 on the next, then it is scaled by the peak. The
            // swing shrinks towards 0.03 as t falls.
            float v = 0.03f + ((_chromaShakeTween * _chromaShakeInvertor) * 0.5f + 0.5f) * _chromaShakeTween;
            SetChromaticValue(v * _chromaShakeMax);
            _chromaShakeInvertor *= -1;

            if (_chromaShakeTween <= 0)
            {
                // Restores the baseline 0.03 itself, not scaled by the peak.
                SetChromaticValue(0.03f);
            }
        }
    }

    /// <summary>
    /// ds scales how fast Update eases towards the new target. Passing null hands focus back to the
    /// defaults.
    /// </summary>
    public void SetFocusPoint(Transform fp, float ds = 1)
    {
        if (fp == null)
        {
            Debug.Log("Set Dof: none speed: " + ds);
        } else
        {
            Debug.Log("Set Dof: " + fp.name + " speed: " + ds);
        }
        focusObject = fp;
        dofSpeed = ds;
    }

    public Transform GetFocusPoint()
    {
        return focusObject;
    }

    /// <summary>
    /// A fadeTime of zero or less sets the colour at once. Positive alpha switches fog on
    /// immediately, while zero alpha only switches it off at the end of the fade path.
    /// </summary>
    public void SetFogColor(Color c, float fadeTime = 0)
    {
        init();
        
        

        if (fadeTime <= 0)
        {
            fogControl.color.value = c;
        } else
        {
            StartCoroutine(fadeFogColor(fogControl.color.value, c, fadeTime));
        }

        if (c.a > 0)
        {
            SetFogState(true);
        }


    }



    /// <summary>
    /// Fades from the colour captured at the call. Clamping tween to 1 makes the last step land
    /// exactly on c2. For example, fadeTime 0.5 at 60 fps takes about 30 frames.
    /// </summary>
    IEnumerator fadeFogColor(Color c1, Color c2, float fadeTime)
    {
        if (fadeTime > 0)
        {
            float tween = 0;
            while (tween < 1)
            {
                tween += Time.deltaTime / fadeTime;
                if (tween > 1)
                {
                    tween = 1;
                }
               
                fogControl.color.Interp(c1, c2, tween);
                yield return null;
            }
           
        }
        
         fogControl.color.Interp(c1, c2, 1);

        if (c2.a <= 0)
            {
                SetFogState(false);
            }
        
        
        yield return null;

        
    }

    
    public void SetFogVoidColor(Color c)
    {
        init();
        fogControl.voidColor.value = c;
    }

    /// <summary>
    /// The only shown setter that turns the fog's enabled parameter on.
    /// </summary>
    public void SetFogStartDistance(float dist)
    {
        init();
        fogControl.enabled.value = true;
        fogControl.startDist.value = dist;
    }

    public void SetFogMaxDistance(float dist)
    {
        init();
        fogControl.maxDist.value = dist;
    }

    public void SetFogRotationValue(float rv)
    {
        init();
        fogControl.rotationValue.value = rv;
    }

    /// <summary>
    /// Changes the component's active flag, which is separate from its enabled parameter.
    /// </summary>
    public void SetFogState(bool value)
    {
        init();
        if (fogControl != null)
        {
            if (fogControl.active != value)
            {
                fogControl.active = value;
            }
        }
    }

    void Update()
    {
        
        if (focusObject != null)
        {
            // Distance is measured from this transform, not from the child camera.
            float dist = Vector3.Distance(focusObject.position, transform.position);


            // This is exponential easing: at 60 fps with dofSpeed 1 each frame covers about 6.7%
            // of the remaining gap. Mathf.Lerp clamps the factor, so a large dofSpeed snaps
            // straight to the target.
            focusDistance = Mathf.Lerp(focusDistance, dist , Time.deltaTime * 4 * dofSpeed);
            
            focalLength = Mathf.Lerp(focalLength, shortFocalLength, Time.deltaTime * 4 * dofSpeed);


        
        }
        else
        {
            
           

            focusDistance = Mathf.Lerp(focusDistance, defaultDofFocusDistance, Time.deltaTime * 4 * dofSpeed);
            focalLength = Mathf.Lerp(focalLength, 300, Time.deltaTime * 4 * dofSpeed);
            shortFocalLength = Mathf.Lerp(shortFocalLength, 90, Time.deltaTime * 4 * dofSpeed);

            

        }

        UpdateCamDistance(focusDistance);

        

        updateChromaShake();
    }

    public float defaultDofFocusDistance;

    /// <summary>
    /// Turning it on starts a 3000-step shake with constant power, because finalPower -1 gives zero
    /// damping. It also sets the player camera's orthographic size to 7; turning it off restores 9.
    /// </summary>
    void staticEffect(bool turnOn)
    {
        if (turnOn)
        {
            ScreenShake.ShakeXY(0.5f, 0.5f, 3000, -1);
        }
        else
        {
            ScreenShake.StopShake();
        }

        if (turnOnThisToo)
        {
            turnOnThisToo.SetActive(turnOn);
        }

        PlayerGlobal.GetCamera().orthographicSize = turnOn ? 7 : 9;
    }

    public Transform GetDofFocus()
    {
        return focusObject;
    }

    /// <summary>
    /// Releases the focus object so Update eases back gradually, and reactivates the depth-of-field
    /// component.
    /// </summary>
    public void ResetDof()
    {
        init();
        shortFocalLength = 90;
        focusObject = null;
        dof.active = true;
    }

    /// <summary>
    /// Snaps the eased values to their defaults at once and leaves the focus object as it is.
    /// </summary>
    public void ForceResetDof()
    {
        init();
        focusDistance = defaultDofFocusDistance;
        focalLength = 300;
        shortFocalLength = 90;
    }

    public void SetDofActive(bool value)
    {
        init();
        dof.active = value;
    }

    public void Toggle_AO()
    {
        init();
        // Flips the HBAO component's enabled flag, not a profile setting.
        aoLayer.enabled = !aoLayer.enabled;
    }

    public void SetAOState(bool value)
    {
        init();
        if (aoLayer)
        {
            aoLayer.enabled = value;
        }
    }

    public bool GetAOState()
    {
        init();
        return aoLayer.enabled;
    }

    public void Toggle_DoF()
    {
        init();
        // Flips the profile toggle that UpdateCamDistance checks; SetDofActive instead changes the
        // component's active flag.
        dof.enabled.value = !dof.enabled.value;
    }

    public void SetDofState(bool value)
    {
        init();
        if (dof)
        {
            dof.enabled.value = value;
           
        }
    }

    public bool GetDofState()
    {
        init();
        return dof.enabled.value;
    }

    public void Toggle_AA()
    {
        init();
        if (ppLayer)
        {
            // Relies on the aa cache matching the layer. Only None and temporal anti-aliasing are
            // ever chosen.
            if (aa)
            {
               ppLayer.antialiasingMode = PostProcessLayer.Antialiasing.None;
            }
            else
            {
                ppLayer.antialiasingMode = PostProcessLayer.Antialiasing.TemporalAntialiasing;
            }
            aa = !aa;
        }
    }

    public void SetAAState(bool value)
    {
        init();
        if (ppLayer)
        {
            if (!value)
            {
                ppLayer.antialiasingMode = PostProcessLayer.Antialiasing.None;
            }
            else
            {
                ppLayer.antialiasingMode = PostProcessLayer.Antialiasing.TemporalAntialiasing;
            }
            aa = value;
        }
    }

    public bool GetAAState()
    {
        init();
        // Any mode other than None counts as on, and the cache is resynchronised here.
        if (ppLayer.antialiasingMode == PostProcessLayer.Antialiasing.None)
        {
            aa = false;
        }
        else
        {
            aa = true;
        }

        return aa;
    }

    
}
