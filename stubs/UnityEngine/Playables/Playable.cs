// Stand-in for UnityEngine.Playables.Playable and PlayableGraph: plain handles; a mixer playable remembers its graph and input count, nothing is evaluated.
namespace UnityEngine.Playables {
	public struct PlayableGraph {
	}

	public struct Playable {
		readonly PlayableGraph m_Graph;
		readonly int m_InputCount;

		internal Playable(PlayableGraph graph, int inputCount) {
			m_Graph = graph;
			m_InputCount = inputCount;
		}
	}
}
