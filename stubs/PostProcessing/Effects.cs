// Stand-in for the built-in effects of UnityEngine.Rendering.PostProcessing (Bloom, ChromaticAberration, ColorGrading, DepthOfField, Grain, Vignette): the parameters that the game sets.
namespace UnityEngine.Rendering.PostProcessing {
	public sealed class Bloom : PostProcessEffectSettings {
	}

	public sealed class ChromaticAberration : PostProcessEffectSettings {
		public FloatParameter intensity = new FloatParameter();
	}

	public sealed class ColorGrading : PostProcessEffectSettings {
	}

	public sealed class DepthOfField : PostProcessEffectSettings {
		public FloatParameter focusDistance = new FloatParameter();
		public FloatParameter focalLength = new FloatParameter();
	}

	public sealed class Grain : PostProcessEffectSettings {
	}

	public sealed class Vignette : PostProcessEffectSettings {
		public ColorParameter color = new ColorParameter();
		public FloatParameter intensity = new FloatParameter();
		public FloatParameter smoothness = new FloatParameter();
	}
}
