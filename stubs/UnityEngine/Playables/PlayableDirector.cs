// Stand-in for UnityEngine.Playables.PlayableDirector: plays its asset on game time (nothing is animated), stops and rewinds at its end, and keeps the track bindings it is given.
using System.Collections.Generic;

namespace UnityEngine.Playables {
	public class PlayableDirector : MonoBehaviour {
		readonly Dictionary<Object, Object> bindings = new Dictionary<Object, Object>();

		public PlayableAsset playableAsset { get; set; }

		public PlayState state { get; private set; } = PlayState.Paused;

		public double time { get; set; }

		public double duration {
			get { return playableAsset != null ? playableAsset.duration : 0d; }
		}

		public void Play() {
			state = PlayState.Playing;
		}

		public void Pause() {
			state = PlayState.Paused;
		}

		public void Resume() {
			state = PlayState.Playing;
		}

		public void Stop() {
			state = PlayState.Paused;
			time = 0d;
		}

		public void SetGenericBinding(Object key, Object value) {
			if (key == null) return;
			bindings[key] = value;
		}

		public Object GetGenericBinding(Object key) {
			Object value;
			if (key != null && bindings.TryGetValue(key, out value)) return value;
			return null;
		}

		// Game time moves the playhead; reaching the end stops the director (the default wrap mode None).
		void Update() {
			if (state != PlayState.Playing) return;
			time += Time.deltaTime;
			if (time >= duration) Stop();
		}
	}
}
