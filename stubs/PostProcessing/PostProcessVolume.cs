// Stand-in for UnityEngine.Rendering.PostProcessing.PostProcessVolume: holds the shared profile; profile is this volume's own copy of it, made on first read.
namespace UnityEngine.Rendering.PostProcessing {
	public sealed class PostProcessVolume : MonoBehaviour {
		public PostProcessProfile sharedProfile;
		PostProcessProfile m_InternalProfile;

		public PostProcessProfile profile {
			get {
				if (m_InternalProfile == null) {
					m_InternalProfile = ScriptableObject.CreateInstance<PostProcessProfile>();
					if (sharedProfile != null) {
						m_InternalProfile.name = sharedProfile.name;
						foreach (PostProcessEffectSettings item in sharedProfile.settings) {
							if (item != null) m_InternalProfile.settings.Add(item.Copy());
						}
					}
				}
				return m_InternalProfile;
			}
			set { m_InternalProfile = value; }
		}
	}
}
