/*
 * Defines a custom fog effect for the post-processing stack, which runs after the stack's built-in
 * effects. The settings class holds the values set on a post-process volume. Each frame the
 * renderer pushes them onto the shader's property sheet and draws a full-screen triangle from
 * source to destination with pass 0.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

[Serializable]
[PostProcess(typeof(FogRenderer), PostProcessEvent.AfterStack, "Custom/Fog", true)]
public sealed class Fog : PostProcessEffectSettings
{
    [Tooltip("Fog color")]
    public ColorParameter color = new ColorParameter { value = Color.white };

	[Tooltip("Fog effect noise")]
	public TextureParameter texture = new TextureParameter();

	[Tooltip("Void color")]
	public ColorParameter voidColor = new ColorParameter { value = Color.black };

	/// <summary>
	/// The defaults leave startDist larger than maxDist. The two values go to the shader unchanged,
	/// as _StartDist and _Max.
	/// </summary>
	[Tooltip("Fog effect start distance")]
	public FloatParameter startDist = new FloatParameter { value = 280f };

	[Tooltip("Fog effect max distance")]
	public FloatParameter maxDist = new FloatParameter { value = 40f };

	/// <summary>
	/// Passed to the shader as _YMulti.
	/// </summary>
	[Tooltip("Fog effect rotation value")]
	public FloatParameter rotationValue = new FloatParameter { value = 40f };
}

public sealed class FogRenderer : PostProcessEffectRenderer<Fog>
{
    public override void Render(PostProcessRenderContext context)
    {
        // The shader is looked up by name on every render call. The stack caches sheets per
        // shader, so repeated calls reuse the same sheet.
        var sheet = context.propertySheets.Get(Shader.Find("Post Process Mark/Fog"));
		sheet.properties.SetTexture("_NoiseTex", settings.texture);
		sheet.properties.SetFloat("_StartDist", settings.startDist);
		sheet.properties.SetFloat("_Max", settings.maxDist);
		sheet.properties.SetFloat("_YMulti", settings.rotationValue);
        sheet.properties.SetColor("_FogColor", settings.color);
		sheet.properties.SetColor("_VoidColor", settings.voidColor);
        // Shader pass 0 draws the whole frame from context.source into context.destination.
        RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, context.destination, sheet, 0);
    }
}
