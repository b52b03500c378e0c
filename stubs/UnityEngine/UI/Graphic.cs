// Stand-in for UnityEngine.UI.Graphic (base of UI images and texts): keeps its color and material; nothing is drawn.
namespace UnityEngine.UI {
	public abstract class Graphic : MonoBehaviour {
		static Material sharedDefault;

		Color tint = Color.white;
		Material own;

		public virtual Color color {
			get { return tint; }
			set { tint = value; }
		}

		// Without its own material a graphic answers with the shared default UI material, as the engine does.
		public virtual Material material {
			get {
				if (own != null) return own;
				if (sharedDefault == null) sharedDefault = new Material(Shader.Find("UI/Default"));
				return sharedDefault;
			}
			set { own = value; }
		}
	}
}
