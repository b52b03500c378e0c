// Stand-in for UnityEngine.Rendering.PostProcessing.ParameterOverride<T> and its Float/Color/Bool/Texture parameters: a value that converts to T; float and colour values blend by Interp.
namespace UnityEngine.Rendering.PostProcessing {
	public abstract class ParameterOverride {
		internal ParameterOverride Copy() {
			return (ParameterOverride)MemberwiseClone();
		}
	}

	/// <summary>
	/// The library's class also has an overrideState flag and an Override method; this stub keeps
	/// only the value.
	/// </summary>
	public class ParameterOverride<T> : ParameterOverride {
		public T value;

		public static implicit operator T(ParameterOverride<T> prop) {
			return prop.value;
		}
	}

	public sealed class FloatParameter : ParameterOverride<float> {
		public void Interp(float from, float to, float t) {
			value = from + (to - from) * t;
		}
	}

	public sealed class ColorParameter : ParameterOverride<Color> {
		public void Interp(Color from, Color to, float t) {
			value = new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
		}
	}

	public sealed class BoolParameter : ParameterOverride<bool> {
	}

	public sealed class TextureParameter : ParameterOverride<Texture> {
	}
}
