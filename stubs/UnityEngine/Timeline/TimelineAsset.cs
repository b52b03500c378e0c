// Stand-in for UnityEngine.Timeline.TimelineAsset: a list of output tracks and a fixed length; holds no clips.
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline {
	public class TimelineAsset : PlayableAsset {
		List<TrackAsset> m_Tracks = new List<TrackAsset>();
		double m_FixedDuration;

		public double fixedDuration {
			get { return m_FixedDuration; }
			set { m_FixedDuration = value; }
		}

		public override double duration {
			get { return m_FixedDuration; }
		}

		public int outputTrackCount {
			get { return m_Tracks.Count; }
		}

		public TrackAsset GetOutputTrack(int index) {
			return m_Tracks[index];
		}

	}
}
