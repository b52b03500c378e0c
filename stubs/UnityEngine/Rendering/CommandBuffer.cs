// Stand-in for UnityEngine.Rendering.CommandBuffer and RenderTargetIdentifier (engine render commands), which post-processing hands around; nothing is rendered.
namespace UnityEngine.Rendering {
	public class CommandBuffer {
	}

	public struct RenderTargetIdentifier {
	}
}
