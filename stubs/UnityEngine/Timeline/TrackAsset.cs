// Stand-in for UnityEngine.Timeline.TrackAsset and AnimationTrack: tracks that can be muted and build a mixer playable with the given input count.
using UnityEngine.Playables;

namespace UnityEngine.Timeline {
	public abstract class TrackAsset : PlayableAsset {
		bool m_Muted;

		public bool muted {
			get { return m_Muted; }
			set { m_Muted = value; }
		}

		public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount) {
			return new Playable(graph, inputCount);
		}
	}

	public class AnimationTrack : TrackAsset {
	}
}
