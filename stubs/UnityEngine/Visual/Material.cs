// Stand-in for UnityEngine.Material, MaterialPropertyBlock and Shader (engine rendering): keep the values set on them by name; no rendering.
using System.Collections.Generic;

namespace UnityEngine {
	public class Material : Object {
		internal Dictionary<string, object> values = new Dictionary<string, object>();
		internal Renderer owner; // the renderer this instance was made for by Renderer.material
		public int renderQueue = -1;

		public Material(Shader shader) {
			name = shader != null ? shader.name : "";
		}
		public Material(Material source) {
			name = source.name;
			renderQueue = source.renderQueue;
			values = new Dictionary<string, object>(source.values);
		}

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

		public bool HasProperty(string name) => values.ContainsKey(name);
		public void SetColor(string name, Color value) => values[name] = value;
		public void SetFloat(string name, float value) => values[name] = value;
		public void SetVector(string name, Vector4 value) => values[name] = value;
		public void SetTextureOffset(string name, Vector2 value) => values[name + "_ST.offset"] = value;
		public void SetTextureScale(string name, Vector2 value) => values[name + "_ST.scale"] = value;
		public Color GetColor(string name) => values.TryGetValue(name, out object v) && v is Color c ? c : default(Color);
		public float GetFloat(string name) => values.TryGetValue(name, out object v) && v is float f ? f : 0f;
	}

	public sealed class MaterialPropertyBlock {
		internal Dictionary<string, object> values = new Dictionary<string, object>();

		public void SetColor(string name, Color value) => values[name] = value;
		public void SetFloat(string name, float value) => values[name] = value;
		public void SetVector(string name, Vector4 value) => values[name] = value;
		public void SetTexture(string name, Texture value) => values[name] = value;
	}

	public sealed class Shader : Object {
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		// Every shader name is known: Find hands out one shader object per name.
		public static Shader Find(string name) {
			if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
			return s;
		}
		// Global shader values reach no renderer here.
		public static void SetGlobalColor(string name, Color value) { }
		public static void SetGlobalFloat(string name, float value) { }
		public static void SetGlobalVectorArray(string name, Vector4[] values) { }
	}
}
