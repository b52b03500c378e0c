// Stand-in for the built-in effects of UnityEngine.Rendering.PostProcessing (Bloom, ChromaticAberration, ColorGrading, DepthOfField, Grain, Vignette): their parameters with the plug-in's defaults.
namespace UnityEngine.Rendering.PostProcessing {
	public sealed class Bloom : PostProcessEffectSettings {
	}

	public sealed class ChromaticAberration : PostProcessEffectSettings {
		public FloatParameter intensity = new FloatParameter { value = 0f };
	}

	public sealed class ColorGrading : PostProcessEffectSettings {
	}

	public sealed class DepthOfField : PostProcessEffectSettings {
		public FloatParameter focusDistance = new FloatParameter { value = 10f };
		public FloatParameter focalLength = new FloatParameter { value = 50f };
	}

	public sealed class Grain : PostProcessEffectSettings {
	}

	public sealed class Vignette : PostProcessEffectSettings {
		public ColorParameter color = new ColorParameter { value = new Color(0f, 0f, 0f, 1f) };
		public FloatParameter intensity = new FloatParameter { value = 0f };
		public FloatParameter smoothness = new FloatParameter { value = 0.2f };
	}
}
