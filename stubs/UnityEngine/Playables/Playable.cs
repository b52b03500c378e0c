// Stand-in for UnityEngine.Playables.Playable and PlayableGraph: plain handles; nothing is evaluated.
namespace UnityEngine.Playables {
	public struct PlayableGraph {
	}

	public struct Playable {
	}
}
