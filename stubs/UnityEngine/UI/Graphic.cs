// Stand-in for UnityEngine.UI.Graphic (base of UI images and texts): keeps its color and material; nothing is drawn.
namespace UnityEngine.UI {
	public abstract class Graphic : MonoBehaviour {
		static Material defaultGraphicMaterial;

		protected Color m_Color = Color.white;
		protected Material m_Material;

		public virtual Color color {
			get { return m_Color; }
			set { m_Color = value; }
		}

		// Without its own material a graphic answers with the shared default UI material, as the engine does.
		public virtual Material material {
			get {
				if (m_Material != null) return m_Material;
				if (defaultGraphicMaterial == null) defaultGraphicMaterial = new Material(Shader.Find("UI/Default"));
				return defaultGraphicMaterial;
			}
			set { m_Material = value; }
		}
	}
}
