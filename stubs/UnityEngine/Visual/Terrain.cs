// Stand-in for UnityEngine.Terrain (engine terrain): keeps its settings; no terrain is drawn.
namespace UnityEngine {
	public sealed class Terrain : Behaviour {
		public float detailObjectDistance { get; set; } = 80f;
	}
}
