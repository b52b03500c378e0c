/*
 * Defines a grayscale effect for the post-processing stack, which runs after the built-in effects.
 * The blend value from the volume is passed to the shader as _Blend. A full-screen triangle then
 * redraws the frame with pass 0.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

[Serializable]
[PostProcess(typeof(GrayscaleRenderer), PostProcessEvent.AfterStack, "Custom/Grayscale", true)]
public sealed class Grayscale : PostProcessEffectSettings
{
    /// <summary>
    /// The Range attribute only limits the Inspector slider to 0..1. The value reaches the shader
    /// unchanged.
    /// </summary>
    [Range(0f, 1f), Tooltip("Grayscale effect intensity.")]
    public FloatParameter blend = new FloatParameter { value = 0.5f };
}

public sealed class GrayscaleRenderer : PostProcessEffectRenderer<Grayscale>
{
    public override void Render(PostProcessRenderContext context)
    {
        var sheet = context.propertySheets.Get(Shader.Find("Hidden/Custom/Grayscale"));
        sheet.properties.SetFloat("_Blend", settings.blend);
        RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, context.destination, sheet, 0);
    }
}
