// Stand-in for UnityEngine.UI.InputField: keeps its text, caret position and focus; no typing or drawing.
namespace UnityEngine.UI {
	public class InputField : MonoBehaviour {
		protected string m_Text = "";
		int m_CaretPosition;
		bool m_Focused;

		public string text {
			get { return m_Text; }
			set {
				m_Text = value ?? "";
				if (m_CaretPosition > m_Text.Length) m_CaretPosition = m_Text.Length;
			}
		}

		public int caretPosition {
			get { return m_CaretPosition; }
			set { m_CaretPosition = Mathf.Clamp(value, 0, m_Text.Length); }
		}

		public bool isFocused {
			get { return m_Focused; }
		}

		public void ActivateInputField() {
			m_Focused = true;
		}

		// Redraws the label in the engine; there is no label to redraw here.
		public void ForceLabelUpdate() {
		}
	}
}
