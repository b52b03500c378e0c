// Stand-in for UnityEngine.Timeline.TimelineAsset: a list of output tracks and a fixed length; holds no clips.
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline {
	public class TimelineAsset : PlayableAsset {
		List<TrackAsset> tracks = new List<TrackAsset>();

		public double fixedDuration { get; set; }

		public override double duration {
			get { return fixedDuration; }
		}

		public int outputTrackCount {
			get { return tracks.Count; }
		}

		public TrackAsset GetOutputTrack(int index) {
			return tracks[index];
		}

	}
}
