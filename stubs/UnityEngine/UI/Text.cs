// Stand-in for UnityEngine.UI.Text (legacy UI text): keeps its text and font size; nothing is drawn.
namespace UnityEngine.UI {
	public class Text : Graphic {
		protected string m_Text = "";
		public int fontSize { get; set; } = 14;

		public virtual string text {
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
	}
}
