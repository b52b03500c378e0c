// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (engine object model): component access, enabled state, messages and coroutines.
using System;
using System.Collections;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject owner;

		public GameObject gameObject => owner;
		public Transform transform => owner?.transform;

		public override string name {
			get { return owner != null ? owner.name : base.name; }
			set { if (owner != null) owner.name = value; else base.name = value; }
		}

		public string tag {
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		/// <summary>
		/// Unity reports an error for a tag that is not defined; this stub only compares strings,
		/// so such a tag gives false.
		/// </summary>
		public bool CompareTag(string tag) { return owner.tag == tag; }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }

		/// <summary>
		/// Unity also has overloads that take a value and SendMessageOptions; this one always
		/// requires a receiver.
		/// </summary>
		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
	}

	public class Behaviour : Component {
		bool isEnabled = true;

		public bool enabled {
			get { return isEnabled; }
			set {
				if (isEnabled == value) return;
				isEnabled = value;
				(this as MonoBehaviour)?.RefreshState();
			}
		}

		internal void SetEnabledSilently(bool value) { isEnabled = value; }

		public bool isActiveAndEnabled => isEnabled && owner != null && owner.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, enableCalled, started;
		internal Action updateCall, fixedUpdateCall, lateUpdateCall;
		internal bool callsResolved;

		// Sends Awake on first activation, then OnEnable/OnDisable as the enabled-and-active state changes.
		internal void RefreshState() {
			if (destroyed || owner == null) return;
			bool goActive = owner.activeInHierarchy && !owner.dying;
			if (goActive && !awoken) {
				awoken = true;
				Messages.CallMessage(this, "Awake");
				if (destroyed) return;
				goActive = owner.activeInHierarchy;
			}
			bool want = goActive && enabled && awoken;
			if (want && !enableCalled) {
				enableCalled = true;
				Messages.CallMessage(this, "OnEnable");
			} else if (!want && enableCalled) {
				enableCalled = false;
				Messages.CallMessage(this, "OnDisable");
			}
			if (!goActive) Coroutine.StopAll(this);
		}

		public Coroutine StartCoroutine(IEnumerator routine) {
			if (routine == null) return null;
			if (owner == null || !owner.activeInHierarchy || destroyed) {
				Debug.LogError("StartCoroutine: '" + name + "' is not active, so the coroutine does not run.");
				return null;
			}
			return Coroutine.Start(this, routine);
		}
	}
}
