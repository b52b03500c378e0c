// Stand-in for UnityEngine.Rendering.PostProcessing.PostProcessVolume: holds the shared profile; profile is this volume's own copy of it, made on first read.
namespace UnityEngine.Rendering.PostProcessing {
	public sealed class PostProcessVolume : MonoBehaviour {
		public PostProcessProfile sharedProfile;
		PostProcessProfile ownProfile;

		public PostProcessProfile profile {
			get {
				if (ownProfile == null) {
					ownProfile = ScriptableObject.CreateInstance<PostProcessProfile>();
					if (sharedProfile != null) {
						ownProfile.name = sharedProfile.name;
						foreach (PostProcessEffectSettings item in sharedProfile.settings) {
							if (item != null) ownProfile.settings.Add(item.Copy());
						}
					}
				}
				return ownProfile;
			}
			set { ownProfile = value; }
		}
	}
}
