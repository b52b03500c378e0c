// Stand-in for UnityEngine.Rendering.PostProcessing.PostProcessProfile: the list of effect settings, found by type.
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing {
	public sealed class PostProcessProfile : ScriptableObject {
		public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

		// Adds an effect switched on, as the editor does.
		public T AddSettings<T>() where T : PostProcessEffectSettings {
			T effect = ScriptableObject.CreateInstance<T>();
			effect.name = typeof(T).Name;
			effect.enabled.value = true;
			settings.Add(effect);
			return effect;
		}

		public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings {
			foreach (PostProcessEffectSettings item in settings) {
				if (item != null && item.GetType() == typeof(T)) {
					outSetting = (T)item;
					return true;
				}
			}
			outSetting = null;
			return false;
		}
	}
}
