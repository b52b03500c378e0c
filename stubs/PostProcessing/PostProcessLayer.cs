// Stand-in for UnityEngine.Rendering.PostProcessing.PostProcessLayer: keeps the anti-aliasing mode; renders nothing.
namespace UnityEngine.Rendering.PostProcessing {
	public sealed class PostProcessLayer : MonoBehaviour {
		public enum Antialiasing {
			None,
			TemporalAntialiasing
		}

		public Antialiasing antialiasingMode = Antialiasing.None;
	}
}
