// Stand-in for UnityEngine.UI.Text (legacy UI text): keeps its text and font size; nothing is drawn.
namespace UnityEngine.UI {
	public class Text : Graphic {
		string content = "";
		public int fontSize { get; set; } = 14;

		public virtual string text {
			get { return content; }
			set { content = value ?? ""; }
		}
	}
}
