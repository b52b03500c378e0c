// Stand-in for UnityEngine.UI.Button: holds its onClick event, which callers invoke.
using UnityEngine.Events;

namespace UnityEngine.UI {
	public class Button : MonoBehaviour {
		public class ButtonClickedEvent : UnityEvent { }

		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick {
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}
	}
}
