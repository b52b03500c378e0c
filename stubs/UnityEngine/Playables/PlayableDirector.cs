// Stand-in for UnityEngine.Playables.PlayableDirector: plays its asset on game time (nothing is animated), stops and rewinds at its end, and keeps the track bindings it is given.
using System.Collections.Generic;

namespace UnityEngine.Playables {
	public class PlayableDirector : MonoBehaviour {
		PlayableAsset m_PlayableAsset;
		readonly Dictionary<Object, Object> m_Bindings = new Dictionary<Object, Object>();
		PlayState m_State = PlayState.Paused;
		double m_Time;

		public PlayableAsset playableAsset {
			get { return m_PlayableAsset; }
			set { m_PlayableAsset = value; }
		}

		public PlayState state {
			get { return m_State; }
		}

		public double time {
			get { return m_Time; }
			set { m_Time = value; }
		}

		public double duration {
			get { return m_PlayableAsset != null ? m_PlayableAsset.duration : 0d; }
		}

		public void Play() {
			m_State = PlayState.Playing;
		}

		public void Pause() {
			m_State = PlayState.Paused;
		}

		public void Resume() {
			m_State = PlayState.Playing;
		}

		public void Stop() {
			m_State = PlayState.Paused;
			m_Time = 0d;
		}

		public void SetGenericBinding(Object key, Object value) {
			if (key == null) return;
			m_Bindings[key] = value;
		}

		public Object GetGenericBinding(Object key) {
			Object value;
			if (key != null && m_Bindings.TryGetValue(key, out value)) return value;
			return null;
		}

		// Game time moves the playhead; reaching the end stops the director (the default wrap mode None).
		void Update() {
			if (m_State != PlayState.Playing) return;
			m_Time += Time.deltaTime;
			if (m_Time >= duration) Stop();
		}
	}
}
