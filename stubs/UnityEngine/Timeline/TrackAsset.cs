// Stand-in for UnityEngine.Timeline.TrackAsset and AnimationTrack: tracks that can be muted and build a mixer playable.
using UnityEngine.Playables;

namespace UnityEngine.Timeline {
	public abstract class TrackAsset : PlayableAsset {
		public bool muted { get; set; }

		public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount) {
			return new Playable();
		}
	}

	public class AnimationTrack : TrackAsset {
	}
}
