/*
 * Animates a shine sweep on every child renderer by writing "_ShineOffset" and "_SourcePoint"
 * through a shared MaterialPropertyBlock. Each cycle waits shineDelay seconds and then raises
 * timerShine from 0 to 1 over shineTime seconds. When minValue is not above maxValue, that
 * progress is mapped into the min to max range and written as v, or as 1 - v unless invert is set.
 * When the sweep completes and Stop has not been called, both timers reset, so the shine repeats
 * for as long as the object lives. A reversed range (maxValue below minValue) ignores the range
 * and invert and drives the offset from a timer that never resets.
 */
using UnityEngine;

public class Shine : MonoBehaviour
{
    public float shineTime;
    public float shineDelay;
    public float minValue;
    public float maxValue = 1;

    Renderer[] renderers;

    float timerDelay;
    float timerShine;

    /// <summary>
    /// One block is reused for every renderer; GetPropertyBlock refills it from each renderer
    /// first, so that renderer's other overrides survive the two writes.
    /// </summary>
    MaterialPropertyBlock _propBlock;

    public bool invert;

    /// <summary>
    /// Adds up sweep progress across all cycles and is never reset; only the reversed-range branch
    /// reads it.
    /// </summary>
    float cumulativeTimer;

    bool stopped;

    // Start is called before the first frame update
    void Start()
    {
        _propBlock = new MaterialPropertyBlock();
        renderers = GetComponentsInChildren<Renderer>();

        // timerShine is still 0 here, so the initial offset is minValue, or 1 - minValue when
        // invert is off.
        float v = minValue + ((maxValue - minValue) * (timerShine));

        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i] != null)
            {
                renderers[i].GetPropertyBlock(_propBlock);

                if (invert)
                {
                    _propBlock.SetFloat("_ShineOffset", v);
                }
                else
                {
                    _propBlock.SetFloat("_ShineOffset", 1 - v);
                }

                _propBlock.SetVector("_SourcePoint", transform.position);
                renderers[i].SetPropertyBlock(_propBlock);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The comparison is <=, so even with shineDelay 0 one frame is skipped after each reset
        // before the sweep advances.
        if(timerDelay <= shineDelay)
        {
            timerDelay += Time.deltaTime;
            return ;
        }
        if (timerShine < 1)
        {
            // Progress is normalised by shineTime: with shineTime 2 at 60 fps each frame adds
            // about 0.0083, and the sweep takes 2 seconds.
            timerShine += Time.deltaTime / shineTime;
            cumulativeTimer += Time.deltaTime / shineTime;
            if (timerShine >= 1)
            {
                if (!stopped)
                {
                    // Resetting here, before the renderers are written, means the completing frame
                    // writes the sweep's start value and not its end.
                    timerShine = 0;
                    timerDelay = 0;
                }
            }
            if (maxValue < minValue)
            {
                for (int i = 0; i < renderers.Length; i++)
                {
                    if (renderers[i] != null)
                    {
                        renderers[i].GetPropertyBlock(_propBlock);

                        
                        // cumulativeTimer goes to 1 after the first sweep, so from the second
                        // cycle on this offset is 0 and then negative, falling further with each
                        // cycle.
                        _propBlock.SetFloat("_ShineOffset", 1 - cumulativeTimer);
                 

                        _propBlock.SetVector("_SourcePoint", transform.position);
                        renderers[i].SetPropertyBlock(_propBlock);
                    }
                }
            }
            else
            {
                float v = minValue + ((maxValue  - minValue) * (timerShine));

                for (int i = 0; i < renderers.Length; i++)
                {
                    if (renderers[i] != null)
                    {
                        renderers[i].GetPropertyBlock(_propBlock);

                        if (invert)
                        {
                            _propBlock.SetFloat("_ShineOffset", v);
                        }
                        else
                        {
                            _propBlock.SetFloat("_ShineOffset", 1 - v);
                        }

                        _propBlock.SetVector("_SourcePoint", transform.position);
                        renderers[i].SetPropertyBlock(_propBlock);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only prevents the restart: the current sweep still runs to completion, after which
    /// timerShine stays at or above 1 and Update writes nothing more.
    /// </summary>
    public void Stop()
    {
        stopped = true;
    }
}
