/*
 * Makes a set of renderers flash when hit, then restores their original materials. initMeshes
 * records each renderer's shared material once; Start calls it, and other code may call it
 * earlier. GetHit calls flash, which puts the global white flash material on every renderer, sets
 * a first emission colour and arms a timer and a step count. Each time that timer runs out, Update
 * recolours the renderers according to currentDamageType, toggles flashState, re-arms the timer by
 * the same period and decrements the count. When the count reaches zero it puts baseMaterial back.
 * The Globals singleton must exist before initMeshes and flash run.
 */
using UnityEngine;

public class DamageableRedeemer : MonoBehaviour
{
    /// <summary>
    /// Renderers to flash; null entries are skipped throughout, and baseMaterial is indexed in
    /// parallel with this array, so its length must stay as it was when initMeshes ran.
    /// </summary>
    public Renderer[] mesh;
    protected Material[] baseMaterial;
    private float flashTimer;
    private float maxFlashTime;
    private bool flashState;
    private int flashCount;
    /// <summary>
    /// At 1 or less, flash starts with flashColor scaled by flashIntensity instead of the global
    /// flash colours.
    /// </summary>
    public int maxFlashes = 5;
    private Color meshBaseColor;
    private Damageable.DamageType currentDamageType;
    /// <summary>
    /// An alpha of 0.1 or less makes Update's standard flash use the global flashColor1 in place of
    /// this colour.
    /// </summary>
    public Color flashColor;
    private Material flashInstance;
    public float flashIntensity=1f;
    private bool initialisedMeshes;


    void Start()
    {
        initMeshes();
    }

    public void initMeshes()
    {
        // Guard so a later call can't record the flash material as the base, which would happen
        // once flash has replaced the renderer materials.
        if(!initialisedMeshes)
        {
            initialisedMeshes = true;
            baseMaterial = new Material[mesh.Length];
            for (int i = 0; i < mesh.Length; i++)
            {
                if (mesh[i] != null)
                    baseMaterial[i] = mesh[i].sharedMaterial;
            }
            flashInstance = Globals.instance.whiteFlashMaterial;
        }
    }

    private void flash(float time, int flashes)
    {
        flashState = false;
        if (mesh != null)
        {
            for (int i = 0; i < mesh.Length; i++)
            {
                if (mesh[i])
                {
                    mesh[i].material = flashInstance;
                    if (maxFlashes <= 1)
                    {
                        mesh[i].material.SetColor("_EmissionColor", flashIntensity * flashColor);
                    }
                    else if (currentDamageType == Damageable.DamageType.Fire || currentDamageType == Damageable.DamageType.FireDot)
                    {
                        mesh[i].material.SetColor("_EmissionColor", 2f * Globals.instance.flashBurnColor0);
                    }
                    else
                    {
                        mesh[i].material.SetColor("_EmissionColor", 2f * Globals.instance.flashColor0);
                    }
                }
            }
        }
        // Sets both the countdown and its period; with GetHit's 0.05 s, colour changes come 0.05 s
        // after the hit and every 0.05 s after that.
        flashTimer = maxFlashTime = time;
        flashCount = flashes;
    }

    protected virtual void Update()
    {
        if ((flashTimer > 0f && flashCount > 0) || flashCount > 0)
        {
            flashTimer -= Time.deltaTime;
            if (flashTimer <= 0f)
            {
                // Lightning swaps in the global electrocute material and exchanges its two colours
                // on every step, so the pattern alternates.
                if (currentDamageType == Damageable.DamageType.Lightning)
                {
                    for (int i = 0; i < mesh.Length; i++)
                    {
                        if (mesh[i])
                        {
                            mesh[i].material = Globals.instance.electrocuteMaterial;
                            mesh[i].material.SetColor("_Color", 4f * (flashState ? Globals.instance.flashLightningColor : Globals.instance.flashColor2));
                            mesh[i].material.SetColor("_Color2", 4f * (flashState ? Globals.instance.flashColor2 : Globals.instance.flashLightningColor));
                        }
                    }
                }
                else if (currentDamageType == Damageable.DamageType.Fire || currentDamageType == Damageable.DamageType.FireDot)
                {
                    for (int i = 0; i < mesh.Length; i++)
                    {
                        if (mesh[i])
                        {
                            mesh[i].material.SetColor("_EmissionColor", 2f * (flashState ? Globals.instance.flashBurnColor0 : Globals.instance.flashBurnColor1));
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < mesh.Length; i++)
                    {
                        if (mesh[i])
                        {
                            if (flashColor.a <= 0.1f)
                            {
                                mesh[i].material.SetColor("_EmissionColor", 2f * (flashState ? Globals.instance.flashColor1 : Globals.instance.flashColor2) * flashIntensity);
                            }
                            else
                            {
                                mesh[i].material.SetColor("_EmissionColor", 2f * (flashState ? flashColor : Globals.instance.flashColor2) * flashIntensity);
                            }
                        }
                    }
                }
                // Adding the period rather than assigning it carries overshoot over: a timer at
                // -0.01 with period 0.05 becomes 0.04.
                flashTimer += maxFlashTime;
                flashState = !flashState;
                // With 5 flashes, the fifth expiry recolours and then restores in the same frame,
                // so about 0.25 s pass from GetHit to restoration.
                flashCount--;
                if (flashCount <= 0 && mesh != null)
                {
                    for (int i = 0; i < mesh.Length; i++)
                    {
                        if (mesh[i])
                        {
                            // Puts back the material recorded by initMeshes for this slot.
                            mesh[i].material = baseMaterial[i];
                        }
                    }
                }
            }
        }
    }

    public void GetHit()
    {
        // Fire damage always uses three steps, whatever maxFlashes is.
        if (currentDamageType == Damageable.DamageType.Fire || currentDamageType == Damageable.DamageType.FireDot)
        {
            flash(0.05f, 3);
            return;
        }
        flash(0.05f, maxFlashes);
    }
}
