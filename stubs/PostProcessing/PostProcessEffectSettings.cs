// Stand-in for UnityEngine.Rendering.PostProcessing.PostProcessEffectSettings: an effect's active flag, enabled parameter and parameter fields, kept in a profile.
using System.Reflection;

namespace UnityEngine.Rendering.PostProcessing {
	public class PostProcessEffectSettings : ScriptableObject {
		public bool active = true;
		public BoolParameter enabled = new BoolParameter { value = false };

		// A separate copy with its own parameter objects, as a volume's own profile needs.
		internal PostProcessEffectSettings Copy() {
			PostProcessEffectSettings copy = (PostProcessEffectSettings)ScriptableObject.CreateInstance(GetType());
			copy.name = name;
			copy.active = active;
			foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				ParameterOverride parameter = field.GetValue(this) as ParameterOverride;
				if (parameter != null) field.SetValue(copy, parameter.Copy());
			}
			return copy;
		}
	}
}
