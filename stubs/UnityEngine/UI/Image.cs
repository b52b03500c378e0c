// Stand-in for UnityEngine.UI.Image: keeps its sprite; nothing is drawn.
namespace UnityEngine.UI {
	public class Image : Graphic {
		Sprite m_Sprite;

		public Sprite sprite {
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}
	}
}
