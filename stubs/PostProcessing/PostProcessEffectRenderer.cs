// Stand-in for UnityEngine.Rendering.PostProcessing.PostProcessEffectRenderer(<T>), PostProcessRenderContext, PropertySheet(Factory), RuntimeUtilities, PostProcessEvent and PostProcessAttribute: the frame of a custom effect; no frame is ever drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing {
	public enum PostProcessEvent {
		AfterStack
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class PostProcessAttribute : Attribute {
		public PostProcessAttribute(Type renderer, PostProcessEvent eventType, string menuItem, bool allowInSceneView = true) {
		}
	}

	public abstract class PostProcessEffectRenderer {
		public abstract void Render(PostProcessRenderContext context);
	}

	public abstract class PostProcessEffectRenderer<T> : PostProcessEffectRenderer where T : PostProcessEffectSettings {
		public T settings { get; internal set; }
	}

	public sealed class PostProcessRenderContext {
		public CommandBuffer command { get; set; }
		public RenderTargetIdentifier source { get; set; }
		public RenderTargetIdentifier destination { get; set; }
		public PropertySheetFactory propertySheets { get; set; }
	}

	public sealed class PropertySheet {
		public MaterialPropertyBlock properties { get; private set; }

		internal PropertySheet() {
			properties = new MaterialPropertyBlock();
		}
	}

	// One sheet per shader, reused on every call.
	public sealed class PropertySheetFactory {
		readonly Dictionary<Shader, PropertySheet> sheets = new Dictionary<Shader, PropertySheet>();

		public PropertySheet Get(Shader shader) {
			if (shader == null) throw new ArgumentException("A property sheet needs a shader.");
			PropertySheet sheet;
			if (!sheets.TryGetValue(shader, out sheet)) {
				sheet = new PropertySheet();
				sheets.Add(shader, sheet);
			}
			return sheet;
		}
	}

	public static class RuntimeUtilities {
		// Queues a full-screen draw in the engine; with no renderer nothing is drawn.
		public static void BlitFullscreenTriangle(CommandBuffer cmd, RenderTargetIdentifier source, RenderTargetIdentifier destination, PropertySheet propertySheet, int pass, bool clear = false, Rect? viewport = null) {
		}
	}
}
