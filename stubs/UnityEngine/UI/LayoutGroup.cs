// Stand-in for UnityEngine.UI.LayoutGroup, HorizontalOrVerticalLayoutGroup and VerticalLayoutGroup: keep padding and spacing; children are not arranged.
namespace UnityEngine.UI {
	public abstract class LayoutGroup : MonoBehaviour {
		protected RectOffset m_Padding = new RectOffset();

		public RectOffset padding {
			get { return m_Padding; }
			set { m_Padding = value; }
		}
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup {
		protected float m_Spacing;

		public float spacing {
			get { return m_Spacing; }
			set { m_Spacing = value; }
		}
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup {
	}
}
