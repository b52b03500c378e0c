// Stand-in for UnityEngine.Events (engine events): UnityEvent calls its listeners in order; UnityAction is the listener delegate.
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction();

	[System.Serializable]
	public class UnityEvent {
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }

		public void Invoke() {
			foreach (UnityAction call in listeners.ToArray()) call();
		}
	}
}
