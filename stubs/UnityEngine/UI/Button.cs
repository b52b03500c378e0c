// Stand-in for UnityEngine.UI.Button: holds its onClick event, which callers invoke.
using UnityEngine.Events;

namespace UnityEngine.UI {
	public class Button : MonoBehaviour {
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}
}
