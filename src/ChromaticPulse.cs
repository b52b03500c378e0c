/*
 * Drives a decaying chromatic aberration pulse through PostprocessingControl. Pulse and BasicPulse
 * reset the state and set chroma to 1. Update then counts chroma down to 0 over decayTime and
 * reads decayCurve at 1 minus chroma. It can also ripple the result with a sine before sending it
 * on.
 */
using UnityEngine;

public class ChromaticPulse : MonoBehaviour
{
    public AnimationCurve decayCurve;
    float decayTime;
    float chroma;
    float maxPower;
    float oscValue;
    float oscFreqValue;
    float sineValue;

    void Update()
    {
        if (chroma > 0f)
        {
            // With t = 0.5, chroma falls by 2 each second, so the pulse lasts half a second.
            chroma -= Time.deltaTime / decayTime;
            float p = decayCurve.Evaluate(1f - chroma);
            sineValue += Time.deltaTime * oscFreqValue * p;
            // The multiplier stays within 1 ± oscValue. Its phase advances by oscFreq scaled by
            // the current curve value.
            float osc = 1 + Mathf.Sin(sineValue) * oscValue;
            updateChromatic(p * maxPower * osc);
        }
    }

    public void Pulse(float power, float t, float osc = 0f, float oscFreq = 1f)
    {
        sineValue = 0f;
        oscFreqValue = oscFreq;
        oscValue = osc;

        maxPower = power;
        decayTime = t;
        chroma = 1f;
    }

    /// <summary>
    /// The same as Pulse(1, t) with no oscillation.
    /// </summary>
    public void BasicPulse(float t)
    {
        sineValue = 0f;
        oscFreqValue = 1f;
        oscValue = 0f;

        maxPower = 1f;
        decayTime = t;
        chroma = 1f;
    }

    void setChromatic(bool value)
    {
        PostprocessingControl.instance.SetChromatic(value);
    }

    void updateChromatic(float value)
    {
        // Values are floored at 0.03 before being sent.
        if (value <= 0.03f)
        {
            value = 0.03f;
        }
        PostprocessingControl.instance.SetChromaticValue(value);
        if (value <= 0.01f)
        {
            setChromatic(false);
        }
        else
        {
            setChromatic(true);
        }
    }
}
