/*
 * Controls the post-processing vignette's colour and intensity as a blend between a base look and
 * a target look. LerpTo sets a target and a blend weight, which Update lets decay by one per
 * second back to the base. The base follows the player's health: SetPlayerHP detects crossing into
 * or out of one hit point. updatePlayerHp then fades the base colour toward damageColor, or back
 * to black on healing, and pulses the base intensity while health stays at one. Start must find
 * the Vignette settings before Update runs.
 */
using UnityEngine;

public class VignetteControl : MonoBehaviour {
    public static VignetteControl instance;

    private Color baseColor;

    public Color damageColor;
    private Color targetColor;
    private float targetIntensity;
    private float targetSmoothness;
    float timer;
    float maxTime;

    float baseIntensity = 0.25f;
    float coreIntensity = 0.25f;        // This intensity is the minimum intensity that we target, damageIntensity can be greater than it

    float baseSmoothness = 0.3f;
    const float baseRoundness = 0.7f;

    int playerHp = 4;

    float damageIntensity = 0.25f;
    public float damageSineSpeed = 1f;
    [Range(0, 1)]
    public float damageSineStrength = 1f;    // This controls how far the intensity can oscillate - can be 0 -> never oscillate

    bool damageVignetteOn = true;

    UnityEngine.Rendering.PostProcessing.PostProcessVolume postProcessVolume;
    UnityEngine.Rendering.PostProcessing.Vignette settings;

    void Awake() {
        instance = this;
    }

    private void OnDestroy() {
        if (instance == this)
            instance = null;
    }

    void Start() {
        baseColor = Color.black;

        postProcessVolume = GetComponent<UnityEngine.Rendering.PostProcessing.PostProcessVolume>();
        // sharedProfile is the profile asset itself, so these settings change for every volume
        // that uses it.
        postProcessVolume.sharedProfile.TryGetSettings(out settings);
    }

    bool didLerp;

    float lerp;

    void Update() {
        // didLerp skips the decay on the frame LerpTo was called, so a new weight is shown once at
        // its full value.
        if (didLerp) {
            didLerp = false;
        }
        else if (lerp > 0) {
            // Example: a weight of 1 reaches 0 after one second, and the vignette is back to the
            // base values.
            lerp -= Time.deltaTime;
            if (lerp < 0) {
                lerp = 0;
            }
        }

        updatePlayerHp();

        settings.color.Interp(baseColor, targetColor, lerp);
        settings.intensity.Interp(baseIntensity, targetIntensity, lerp);
    }

    /// <summary>
    /// tween is a blend weight from base (0) to target (1), not a duration. Smoothness is applied
    /// only here, while Update blends colour and intensity.
    /// </summary>
    public void LerpTo(Color t, float ti, float ts, float tween) {
        targetColor = t;
        targetIntensity = ti;
        targetSmoothness = ts;
        lerp = tween;

        if (settings) {
            settings.color.Interp(baseColor, targetColor, lerp);
            settings.intensity.Interp(baseIntensity, targetIntensity, lerp);
            settings.smoothness.Interp(baseSmoothness, targetSmoothness, lerp);
        }

        didLerp = true;
    }

    /// <summary>
    /// Starts at 0, so a first call with 1 hit point does not start the damage effect.
    /// </summary>
    int oldHp;

    public void SetPlayerHP(int value) {
        playerHp = value;

        if (damageVignetteOn) {
            // Only a drop from above 1 to 1 or below starts the damage effect. Only a rise from
            // exactly 1 to above 1 ends it, so a jump from 0 straight to 2 ends nothing.
            if (oldHp > 1 && playerHp <= 1) {
                // just got to one hp

                baseLerp = 1;
                healLerp = 0;
                damageIntensitySine = 0.25f; // When we first start the lerp to full damage, set the oscillation to a good looking value
                damageIntensity = coreIntensity + (weightedSineCurve.Evaluate(damageIntensitySine) * coreIntensity * damageSineStrength);
                baseIntensity = damageIntensity;

                Debug.Log("Start Damage vignette");
            }
            else if (playerHp > 1 && oldHp == 1) {
                // just got over one hp
                healLerp = 1;
                Debug.Log("End Damage vignette");
            }
        }

        oldHp = playerHp;
    }

    float baseLerp;
    float healLerp;

    float damageIntensitySine;

    public AnimationCurve weightedSineCurve;

    void updatePlayerHp() {
        if (damageVignetteOn) {
            if (baseLerp > 0) {
                // Dividing by 0.5 makes the fade to damageColor last half a second. Each frame
                // blends from the colour reached so far, and this branch takes priority over the
                // heal fade.
                baseLerp -= Time.deltaTime / 0.5f;
                baseColor = Color.Lerp(damageColor, baseColor, baseLerp);
            }
            else if (healLerp > 0) {
                healLerp -= Time.deltaTime;
                // The heal fade lasts one second, moving colour from damageColor to black and
                // intensity from damageIntensity down to coreIntensity.
                baseColor = Color.Lerp(Color.black, damageColor, healLerp);
                baseIntensity = Mathf.Lerp(coreIntensity, damageIntensity, healLerp);
            }
            else {
                if (playerHp == 1) {
                    // damageSineSpeed is in cycles per second, and the phase wraps to stay within
                    // 0 to 1 for the curve.
                    damageIntensitySine += Time.deltaTime * damageSineSpeed;
                    if(damageIntensitySine >= 1) {
                        damageIntensitySine--;
                    }

                    // Rather than directly assigning damageIntensity to sine, we scale the sine wave so it oscillates just a little more
                    damageIntensity = coreIntensity + (weightedSineCurve.Evaluate(damageIntensitySine) * coreIntensity * damageSineStrength);
                    // Example: core 0.25, curve value 1 and strength 1 give a target of 0.5.
                    // baseIntensity eases toward it at a rate of 5 per second, so the pulse has no
                    // jumps.
                    baseIntensity = Mathf.Lerp(baseIntensity, damageIntensity, Time.deltaTime * 5f);
                }
            }
        }
    }


    public void DamageFlash(float t) {
        timer = 0;
        maxTime = t;
    }


}
