// Stand-in for UnityEngine.Playables.Playable and PlayableGraph: plain handles; a mixer playable remembers its graph and input count, nothing is evaluated.
namespace UnityEngine.Playables {
	public struct PlayableGraph {
	}

	public struct Playable {
		readonly PlayableGraph graph;
		readonly int inputCount;

		internal Playable(PlayableGraph graph, int inputCount) {
			this.graph = graph;
			this.inputCount = inputCount;
		}
	}
}
