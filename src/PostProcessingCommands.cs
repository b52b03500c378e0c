/*
 * Exposes graphics-option toggles and getters through a static instance. Bloom, color grading,
 * depth of field and grain are found in the volume's profile on each call, and their enabled
 * parameter is flipped or set. Ambient occlusion is a component that is enabled directly, and
 * anti-aliasing switches the PostProcessLayer mode between None and temporal. ExecuteInEditMode
 * makes Awake run in the editor too, so the instance is also set outside play mode.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[ExecuteInEditMode]
public class PostProcessingCommands : MonoBehaviour
{

    public static PostProcessingCommands instance;
    

    public PostProcessVolume volume;
    public PostProcessLayer ppLayer;
    public HBAO aoLayer;
    Bloom bloomLayer;
    ColorGrading colorGradingLayer;
    DepthOfField dofLayer;
    Grain grainLayer;

    /// <summary>
    /// Cached anti-aliasing flag that starts as true. Toggle_AA relies on it, while GetAAState
    /// rewrites it from the layer's actual mode.
    /// </summary>
    bool aa = true;
    private void Awake()
    {
        instance = this;
    }


    void Start()
    {

    }

    void FixedUpdate()
    {
        
    }

    public void Toggle_AO()
    {
        aoLayer.enabled = !aoLayer.enabled;
    }

    public void SetAOState(bool value)
    {
        aoLayer.enabled = value;
    }

    public bool GetAOState()
    {
        return aoLayer.enabled;
    }

    public void Toggle_Bloom()
    {
        // Fetching on every call picks up a swapped profile. A profile with no Bloom leaves the
        // field null, and the toggle then does nothing.
        volume.profile.TryGetSettings(out bloomLayer);

        if (bloomLayer != null)
        {
            bloomLayer.enabled.value = !bloomLayer.enabled.value;
        }
    }

    public void Toggle_ColorGrading()
    {
        volume.profile.TryGetSettings(out colorGradingLayer);

        if (colorGradingLayer != null)
        {
            colorGradingLayer.enabled.value = !colorGradingLayer.enabled.value;
        }
    }

    public void Toggle_DoF()
    {

        volume.profile.TryGetSettings(out dofLayer);

        dofLayer.enabled.value = !dofLayer.enabled.value;
    }

    public void SetDofState(bool value)
    {

        volume.profile.TryGetSettings(out dofLayer);

        dofLayer.enabled.value = value;
    }

    public bool GetDofState()
    {

        volume.profile.TryGetSettings(out dofLayer);

        return dofLayer.enabled.value;
    }

    public void Toggle_AA()
    {
        // For example, with aa true the mode becomes None and aa flips to false, so a second call
        // restores temporal anti-aliasing.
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

    public void SetAAState(bool value)
    {
        if (value == false)
        {
            ppLayer.antialiasingMode = PostProcessLayer.Antialiasing.None;
        }
        else
        {
            ppLayer.antialiasingMode = PostProcessLayer.Antialiasing.TemporalAntialiasing;
        }
        aa = value;
    }

    public bool GetAAState()
    {
        // The mode is read back from the layer, so the cached flag matches even after another
        // component changes antialiasingMode.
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
    
    public void SetGrainState(bool value)
    {

        volume.profile.TryGetSettings(out grainLayer);

        grainLayer.enabled.value = value;
    }

    public bool GetGrainState()
    {

        volume.profile.TryGetSettings(out grainLayer);

        return grainLayer.enabled.value;
    }
}
