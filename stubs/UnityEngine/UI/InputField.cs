// Stand-in for UnityEngine.UI.InputField: keeps its text, caret position and focus; no typing or drawing.
namespace UnityEngine.UI {
	public class InputField : MonoBehaviour {
		string content = "";
		int caret;
		bool focused;

		public string text {
			get { return content; }
			set {
				content = value ?? "";
				if (caret > content.Length) caret = content.Length;
			}
		}

		public int caretPosition {
			get { return caret; }
			set { caret = Mathf.Clamp(value, 0, content.Length); }
		}

		public bool isFocused {
			get { return focused; }
		}

		public void ActivateInputField() {
			focused = true;
		}

		// Redraws the label in the engine; there is no label to redraw here.
		public void ForceLabelUpdate() {
		}
	}
}
