// Stand-in for UnityEngine.Playables.PlayState: whether a director is playing.
namespace UnityEngine.Playables {
	public enum PlayState {
		Paused = 0,
		Playing = 1
	}
}
