// Stand-in for UnityEngine.Playables.PlayableAsset: an asset with a length in seconds.
namespace UnityEngine.Playables {
	public abstract class PlayableAsset : ScriptableObject {
		public virtual double duration {
			get { return 0d; }
		}
	}
}
